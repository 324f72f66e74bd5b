/*
 * Code-behind for a XAML submenu item. It exposes the Label text and an IconResource as dependency
 * properties, so markup can set, bind or style them.
 */
using System.Windows;
using Chartplanner.UserControls.Icons;

namespace Chartplanner.UserControls.Menus
{
    public partial class SubMenuItem
    {
        public SubMenuItem()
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
        /// Registered without metadata, so each property defaults to null and has no change
        /// callback.
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
            nameof(Label), typeof(string), typeof(SubMenuItem));

        public static readonly DependencyProperty IconResourceProperty = DependencyProperty.Register(
            nameof(IconResource), typeof(IconResource), typeof(SubMenuItem));
    }
}
