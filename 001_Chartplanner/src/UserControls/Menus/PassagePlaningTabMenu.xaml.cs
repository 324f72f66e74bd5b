/*
 * Code-behind that only loads the control's XAML; no data context is set here.
 */
using System.Windows.Controls;

namespace Chartplanner.UserControls.Menus
{
    /// <summary>
    /// Interaction logic for PassagePlaningTabMenu.xaml
    /// </summary>
    public partial class PassagePlaningTabMenu : UserControl
    {
        public PassagePlaningTabMenu()
        {
            InitializeComponent();
        }
    }
}
