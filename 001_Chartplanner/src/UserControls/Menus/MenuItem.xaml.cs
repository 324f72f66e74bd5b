/*
 * Code-behind for a XAML menu item. It exposes the Label text and an IconResource as dependency
 * properties, so markup can set, bind or style them.
 */
using System.Windows;
using Chartplanner.UserControls.Icons;

namespace Chartplanner.UserControls.Menus
{
    /// <summary>
    /// Interaction logic for MenuItem.xaml
    /// </summary>
    public partial class MenuItem
    {
        public MenuItem()
        {
            InitializeComponent();
        }

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public IconResource IconResource
        {
            get { return (IconResource)GetValue(IconResourceProperty); }
            set { SetValue(IconResourceProperty, value); }
        }

        /// <summary>
        /// Both properties are registered without metadata, so each defaults to null with no change
        /// callback.
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
            nameof(Label), typeof(string), typeof(MenuItem));

        public static readonly DependencyProperty IconResourceProperty = DependencyProperty.Register(
            nameof(IconResource), typeof(IconResource), typeof(MenuItem));
    }
}
