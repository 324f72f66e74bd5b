/*
 * Code-behind that, each time the control raises Loaded, asks its data context to warn about
 * modules expiring soon; the data context must be a UserControlStartTabViewModel by then or the
 * cast throws.
 */
using System.Windows;
using System.Windows.Controls;

namespace Chartplanner.UserControls.StartTab
{
    /// <summary>
    /// Interaction logic for UserControlStartTab.xaml
    /// </summary>
    public partial class UserControlStartTab : UserControl
    {
        public UserControlStartTab()
        {
            InitializeComponent();
            Loaded += (s, e) =>
                      {
                          ((UserControlStartTabViewModel)DataContext).WarnIfModulesExpireSoon();
                      };
        }
    }
}
