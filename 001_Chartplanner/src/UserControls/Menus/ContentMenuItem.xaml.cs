/*
 * A menu item with an extra Content dependency property. The attribute makes it the XAML content
 * property, so elements placed inside the tag are assigned to Content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Chartplanner.UserControls.Menus
{
    /// <summary>
    /// Interaction logic for ContentMenuItem.xaml
    /// </summary>
    [System.Windows.Markup.ContentProperty("Content")]
    public partial class ContentMenuItem : System.Windows.Controls.MenuItem
    {
        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so the default is null and there is no change callback.
        /// </summary>
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(
            "Content", typeof(object), typeof(ContentMenuItem));

        public ContentMenuItem()
        {
            InitializeComponent();
        }
    }
}
