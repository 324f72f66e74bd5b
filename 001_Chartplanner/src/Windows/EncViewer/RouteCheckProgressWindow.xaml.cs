/*
 * Code-behind for a window showing route-check progress: it takes the application's main window as
 * owner when one exists and binds to the view model the caller supplies.
 */
namespace Chartplanner.Windows.EncViewer
{
    using System.Windows;
    using Chartplanner.EncViewer.RouteChecks;

    /// <summary>
    /// Interaction logic for RouteCheckProgressWindow.xaml
    /// </summary>
    public partial class RouteCheckProgressWindow
    {
        public RouteCheckProgressWindow(RouteCheckProgressViewModel routeCheckProgressViewModel)
        {
            this.Owner = Application.Current?.MainWindow;
            this.DataContext = routeCheckProgressViewModel;
            this.InitializeComponent();
        }
    }
}
