/*
 * Hosts the NtM week picker. It centers over the main window, binds to the given data context, and
 * closes with a true DialogResult when the data context reports a method.
 */
using System.Windows;
using Chartplanner.NTM;

namespace Chartplanner.Services.NtmUpdateService
{
    public partial class WindowAskForWeekNumber
    {
        public WindowAskForWeekNumber(AskForNtmWeekNumberDataContext dataContext)
        {
            Owner = Application.Current?.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            InitializeComponent();
            DataContext = dataContext;
            dataContext.UpdateMethodSelected += UpdateMethodSelected;
        }

        private void UpdateMethodSelected(object sender, AskForNtmWeekNumberDataContext.WeekNumberSelectedEventArgs e)
        {
            // The handler ignores the arguments; the caller reads the chosen week and year
            // elsewhere.
            DialogResult = true;
            Close();
        }
    }
}
