/*
 * Dialog for picking the NtM synchronization method. It centers over the main window and binds to
 * the given data context. Any method selection sets a true DialogResult and closes the window.
 * Escape closes it without a result, so ShowDialog returns false.
 */
using System.Windows;
using System.Windows.Input;

namespace Chartplanner.Services.NtmUpdateService
{
    /// <summary>
    /// Interaction logic for NtmSynchronizeMethodWindow.xaml
    /// </summary>
    public partial class NtmSynchronizeMethodWindow
    {
        public NtmSynchronizeMethodWindow(NtmSynchronizeMethodDataContext datacontext)
        {
            // When there is no current Application, Owner becomes null.
            Owner = Application.Current?.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            InitializeComponent();
            DataContext = datacontext;
            // The subscription is made after DataContext is set, and the handler ignores which
            // method was chosen.
            datacontext.SynchronizeMethodSelected += SynchronizeMethodSelected;
        }


        private void SynchronizeMethodSelected(object sender, NtmSynchronizeMethodDataContext.NtmSynchronizeMethodSelectedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog makes that call return true.
            DialogResult = true;
            Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }
    }
}
