/*
 * Loads the panel's XAML and gives it a new UnlicensedPanelViewModel of its own as data context.
 */
using System.Windows.Controls;

namespace Chartplanner.UserControls.StartTab
{
    /// <summary>
    /// Interaction logic for UnlicensedPanel.xaml
    /// </summary>
    public partial class UnlicensedPanel : UserControl
    {
        public UnlicensedPanel()
        {
            InitializeComponent();
            DataContext = new UnlicensedPanelViewModel();
        }
    }
}
