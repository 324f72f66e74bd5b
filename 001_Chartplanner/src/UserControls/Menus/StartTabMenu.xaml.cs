using System.Windows.Controls;

namespace Chartplanner.UserControls.Menus
{
    /// <summary>
    /// Interaction logic for StartTabMenu.xaml
    /// </summary>
    public partial class StartTabMenu : UserControl
    {
        /// <summary>
        /// Code-behind only; the start-menu commands live in StartTabMenuViewModel.
        /// </summary>
        public StartTabMenu()
        {
            InitializeComponent();
        }
    }
}
