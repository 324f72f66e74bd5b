/*
 * Code-behind for the dialog that shows the week-number view model. It closes with DialogResult
 * true once the view model raises UpdateMethodSelected. Escape closes it without setting a result.
 */
using System.Windows;
using System.Windows.Input;
using Chartplanner.Windows;

namespace Chartplanner.Services.EncUpdateService
{
	public partial class WindowAskForWeekNumber : WindowBase
	{
		public WindowAskForWeekNumber(AskForWeekNumberDataContext dataContext)
		{
			// Centers the dialog on the main window when there is one; with no application, Owner
			// stays null.
			Owner = Application.Current?.MainWindow;
			WindowStartupLocation = WindowStartupLocation.CenterOwner;

			this.InitializeComponent();

			this.DataContext = dataContext;
			// This subscription is what lets the three commands close the dialog.
			dataContext.UpdateMethodSelected += this.UpdateMethodSelected;
		}

		private void UpdateMethodSelected(object sender, AskForWeekNumberDataContext.WeekNumberSelectedEventArgs e)
		{
			this.DialogResult = true;
			Close();
		}

		private void Window_KeyDown(object sender, KeyEventArgs e)
		{ if (e.Key == Key.Escape ) { Close(); } }
	}
}
