/*
 * Dialog for picking the NtM update method. It closes with a true DialogResult as soon as the data
 * context reports a selection.
 */
using System.Windows;

namespace Chartplanner.Services.NtmUpdateService
{
    public partial class NtmUpdateMethodWindow
    {
        public NtmUpdateMethodWindow(NtmUpdateMethodDataContext datacontext)
        {
            Owner = Application.Current?.MainWindow;
            // The main window is set as owner, but the startup position is CenterScreen rather
            // than centered on the owner.
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            InitializeComponent();
            DataContext = datacontext;
            datacontext.UpdateMethodSelected += UpdateMethodSelected;
        }

        private void UpdateMethodSelected(object sender, NtmUpdateMethodDataContext.NtmUpdateMethodSelectedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
