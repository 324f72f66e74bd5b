/*
 * Code-behind for the support window, binding it to a new support view model built from the main
 * model after the markup loads.
 */
namespace Chartplanner.Windows.StartTab
{
    using Model;

    /// <summary>
    ///     Interaction logic for SupportWindow.xaml
    /// </summary>
    public partial class SupportWindow
    {
        public SupportWindow(IMainModel mainModel)
        {
            this.InitializeComponent();
            this.DataContext = new SupportViewModel(mainModel);
        }
    }
}
