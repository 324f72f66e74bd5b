using System.Windows;
using System.Windows.Controls;

namespace Chartplanner.UserControls.Icons
{
    /// <summary>
    /// Shows one icon resource in the theme's content brush (the cart icons that carry a badge).
    /// </summary>
    public partial class IconControl : UserControl
    {
        public static readonly DependencyProperty IconResourceProperty =
            DependencyProperty.Register(nameof(IconResource), typeof(IconResource), typeof(IconControl));

        public IconControl()
        {
            InitializeComponent();
        }

        public IconResource IconResource
        {
            get => (IconResource)GetValue(IconResourceProperty);
            set => SetValue(IconResourceProperty, value);
        }
    }
}
