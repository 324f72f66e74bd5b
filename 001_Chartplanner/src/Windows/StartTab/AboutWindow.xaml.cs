/*
 * Code-behind for the About window, binding it to a new about view model built from the main model
 * after the markup loads.
 */
namespace Chartplanner.Windows.StartTab
{
    using Model;

    /// <summary>
    ///     Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow
    {
        public AboutWindow(IMainModel mainModel)
        {
            this.InitializeComponent();
            this.DataContext = new AboutViewModel(mainModel);
        }
    }
}
