/*
 * A themed toggle button with an icon and label that handles hover and themes the same way
 * IconButtonControl does, but exposes an IsChecked flag instead of command and click handling. The
 * constructor hooks mouse enter and leave, leaves border and background setup to the inner
 * button's Loaded event, and registers with AppThemeControlManager. ContentBrush is resolved from
 * the ContentBrushKey resource key on Loaded and on each UpdateTheme call. The hover handlers
 * switch the icon fill and label foreground between ContentHoverBrush and ContentBrush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Chartplanner.Resources.Themes;

namespace Chartplanner.UserControls.Buttons
{
    public partial class IconToggleButtonControl : IThemeHandler
    {
        /// <summary>
        /// Border and background wait for Loaded because ShowBorder and NoBackground may still be
        /// unset while the constructor runs.
        /// </summary>
        public IconToggleButtonControl()
        {
            InitializeComponent();
            MouseEnter += OnMouseEnter;
            MouseLeave += OnMouseLeave;

            _button.Loaded += IbcButton_Loaded;
            AppThemeControlManager.Register(this);
        }

        #region Event Handlers

        /// <summary>
        /// Unlike IconButtonControl, a hidden border here sets the thickness to zero and leaves
        /// BorderBrush untouched.
        /// </summary>
        private void IbcButton_Loaded(object sender, RoutedEventArgs e)
        {
            _button.BorderThickness = ShowBorder
                ? new Thickness(1, 1, 1, 1)
                : new Thickness(0, 0, 0, 0);
            _button.Background = NoBackground
                ? Brushes.Transparent
                : (Brush)Application.Current.Resources["Button.Background.Brush"];
            // ContentBrushKey is looked up in the application resources, and a missing key yields
            // a null ContentBrush.
            ContentBrush = (Brush)Application.Current.Resources[ContentBrushKey];
        }

        /// <summary>
        /// Re-reads ContentBrush from its key and pushes it directly onto the icon and label. The
        /// early return keeps the transparent background when NoBackground is set; otherwise the
        /// background brush is reloaded from the resources.
        /// </summary>
        public void UpdateTheme()
        {
            ContentBrush = (Brush)Application.Current.Resources[ContentBrushKey];
            _path.Fill = ContentBrush;
            _label.Foreground = ContentBrush;

            if (NoBackground)
            {
                return;
            }

            _button.Background = (Brush)Application.Current.Resources["Button.Background.Brush"];
        }

        /// <summary>
        /// Hover recolouring is skipped when no hover brush is set or when the inner button is
        /// disabled.
        /// </summary>
        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (ContentHoverBrush == null || !_button.IsEnabled)
            {
                return;
            }

            _path.Fill = ContentHoverBrush;
            _label.Foreground = ContentHoverBrush;
        }

        /// <summary>
        /// Always restores the resolved ContentBrush, so a brush applied in OnMouseEnter never
        /// outlasts the pointer leaving the control.
        /// </summary>
        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            _path.Fill = ContentBrush;
            _label.Foreground = ContentBrush;
        }
        #endregion

        #region Dependency Properties

        /// <summary>
        /// By default the icon and label are stacked vertically.
        /// </summary>
        public static readonly DependencyProperty StackPanelOrientationProperty =
            DependencyProperty.Register("StackPanelOrientation", typeof(Orientation), typeof(IconToggleButtonControl),
                new PropertyMetadata(Orientation.Vertical));

        /// <summary>
        /// Size defaults are captured from the application resources when the static fields
        /// initialize. The resources must already exist and hold doubles, or type initialization
        /// fails.
        /// </summary>
        public static readonly DependencyProperty ButtonSizeProperty = DependencyProperty.Register(
            "ButtonSize", typeof(double), typeof(IconToggleButtonControl),
            new PropertyMetadata((double)Application.Current.Resources["Global.Button.Regular.Size"]));

        public static readonly DependencyProperty IconSizeProperty =
            DependencyProperty.Register("IconSize", typeof(double), typeof(IconToggleButtonControl),
                new PropertyMetadata((double)Application.Current.Resources["Global.Icon.Regular.Size"]));

        /// <summary>
        /// The resource is passed without a cast, but Register still rejects a default that is not
        /// a double.
        /// </summary>
        public static readonly DependencyProperty LabelFontSizeProperty =
            DependencyProperty.Register("LabelFontSize", typeof(double), typeof(IconToggleButtonControl),
                new PropertyMetadata(Application.Current.Resources["Global.Text.Regular.Size"]));

        public static readonly DependencyProperty LabelContentProperty =
            DependencyProperty.Register("LabelContent", typeof(string), typeof(IconToggleButtonControl));

        public static readonly DependencyProperty ShowBorderProperty =
            DependencyProperty.Register("ShowBorder", typeof(bool), typeof(IconToggleButtonControl));

        public static readonly DependencyProperty NoBackgroundProperty =
            DependencyProperty.Register("NoBackground", typeof(bool), typeof(IconToggleButtonControl));

        /// <summary>
        /// No change callback is registered, so setting this flag runs no code in this class.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(IconToggleButtonControl));

        public static readonly DependencyProperty ContentBrushProperty =
            DependencyProperty.Register("ContentBrush", typeof(Brush), typeof(IconToggleButtonControl));

        /// <summary>
        /// This is the key of the application resource that becomes ContentBrush; ContentBrush is
        /// overwritten from it on Loaded and in UpdateTheme.
        /// </summary>
        public static readonly DependencyProperty ContentBrushKeyProperty = DependencyProperty.Register(
            "ContentBrushKey", typeof(string), typeof(IconToggleButtonControl),
            new PropertyMetadata("Global.Content.Brush"));

        /// <summary>
        /// When this is null, hover colouring is off.
        /// </summary>
        public static readonly DependencyProperty ContentHoverBrushProperty =
            DependencyProperty.Register("ContentHoverBrush", typeof(Brush), typeof(IconToggleButtonControl));

        public static readonly DependencyProperty IconResourceProperty =
            DependencyProperty.Register("IconResource", typeof(Icons.IconResource), typeof(IconToggleButtonControl));

        #endregion

        #region Public Properties

        public Orientation StackPanelOrientation
        {
            get => (Orientation)GetValue(StackPanelOrientationProperty);
            set => SetValue(StackPanelOrientationProperty, value);
        }

        public double ButtonSize
        {
            get => (double)GetValue(ButtonSizeProperty);
            set => SetValue(ButtonSizeProperty, value);
        }

        public double IconSize
        {
            get => (double)GetValue(IconSizeProperty);
            set => SetValue(IconSizeProperty, value);
        }

        public double LabelFontSize
        {
            get => (double)GetValue(LabelFontSizeProperty);
            set => SetValue(LabelFontSizeProperty, value);
        }

        public string LabelContent
        {
            get => (string)GetValue(LabelContentProperty);
            set => SetValue(LabelContentProperty, value);
        }

        public bool ShowBorder
        {
            get => (bool)GetValue(ShowBorderProperty);
            set => SetValue(ShowBorderProperty, value);
        }

        public bool NoBackground
        {
            get => (bool)GetValue(NoBackgroundProperty);
            set => SetValue(NoBackgroundProperty, value);
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public Brush ContentBrush
        {
            get => (Brush)GetValue(ContentBrushProperty);
            set => SetValue(ContentBrushProperty, value);
        }

        public string ContentBrushKey
        {
            get => (string)GetValue(ContentBrushKeyProperty);
            set => SetValue(ContentBrushKeyProperty, value);
        }

        public Brush ContentHoverBrush
        {
            get => (Brush)GetValue(ContentHoverBrushProperty);
            set => SetValue(ContentHoverBrushProperty, value);
        }

        public Icons.IconResource IconResource
        {
            get => (Icons.IconResource)GetValue(IconResourceProperty);
            set => SetValue(IconResourceProperty, value);
        }

        #endregion
    }
}
