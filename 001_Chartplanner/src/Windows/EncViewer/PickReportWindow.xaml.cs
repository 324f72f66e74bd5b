/*
 * Code-behind for a window that takes the application's main window, when one exists, as its owner
 * before loading its markup.
 */
namespace Chartplanner.Windows.EncViewer
{
    using System.Windows;

    /// <summary>
    ///     Interaction logic for PickReportWindow.xaml
    /// </summary>
    public partial class PickReportWindow
    {
        public PickReportWindow()
        {
            this.Owner = Application.Current?.MainWindow;
            this.InitializeComponent();
        }
    }
}
