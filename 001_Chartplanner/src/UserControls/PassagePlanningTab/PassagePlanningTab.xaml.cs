/*
 * Code-behind that only loads the passage planning tab's XAML.
 */
using System.Windows.Controls;

namespace Chartplanner.UserControls.PassagePlanningTab
{
    /// <summary>
    /// Interaction logic for PassagePlanningTab.xaml
    /// </summary>
    public partial class PassagePlanningTab : UserControl
    {
        public PassagePlanningTab()
        {
            InitializeComponent();
        }
    }
}
