/*
 * A themed button with an icon path and a text label that recolours on hover, follows theme
 * changes, and reports presses both as a bubbling routed Click event and through an ICommand. The
 * constructor hooks mouse enter, leave and down on the control itself, leaves border and
 * background setup to the inner button's Loaded event, and registers the control with
 * AppThemeControlManager. Loaded and UpdateTheme both resolve ContentBrush from the resource key
 * held in ContentBrushKey. The hover handlers then swap the icon fill and label foreground between
 * ContentHoverBrush and that ContentBrush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Chartplanner.Resources.Themes;

namespace Chartplanner.UserControls.Buttons
{
    public partial class IconButtonControl : IThemeHandler
    {
        /// <summary>
        /// The mouse handlers are attached to the whole control, so hovering or pressing anywhere
        /// over it counts, not only over the inner button.
        /// </summary>
        public IconButtonControl()
        {
            InitializeComponent();
            MouseEnter += OnMouseEnter;
            MouseLeave += OnMouseLeave;
            MouseDown += OnMouseClick;

            // Border and background are set on Loaded rather than here because ShowBorder and
            // NoBackground are assigned by XAML or bindings only after the constructor has run.
            _button.Loaded += IbcButton_Loaded;
            AppThemeControlManager.Register(this);
        }

        #region Dependency Properties

        /// <summary>
        /// Bubbling routing means a Click raised here also reaches handlers on ancestor elements
        /// unless one of them marks it handled.
        /// </summary>
        public static readonly RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(IconButtonControl));

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(IconButtonControl));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(IconButtonControl));

        public static readonly DependencyProperty StackPanelOrientationProperty =
            DependencyProperty.Register("StackPanelOrientation", typeof(Orientation), typeof(IconButtonControl),
                new PropertyMetadata(Orientation.Vertical));

        /// <summary>
        /// The default is read from application resources once, when the type's static fields
        /// initialize. Application.Current and this resource must exist before the first instance
        /// is created, and the value must be a double or the cast throws. Later resource changes do
        /// not alter the default.
        /// </summary>
        public static readonly DependencyProperty ButtonSizeProperty = DependencyProperty.Register(
            "ButtonSize", typeof(double), typeof(IconButtonControl),
            new PropertyMetadata((double)Application.Current.Resources["Global.Button.Regular.Size"]));

        public static readonly DependencyProperty IconSizeProperty =
            DependencyProperty.Register("IconSize", typeof(double), typeof(IconButtonControl),
                new PropertyMetadata((double)Application.Current.Resources["Global.Icon.Regular.Size"]));

        public static readonly DependencyProperty IconMarginProperty =
            DependencyProperty.Register("IconMargin", typeof(Thickness), typeof(IconButtonControl),
                new PropertyMetadata(new Thickness(5, 0, 5, 0)));

        public static readonly DependencyProperty LabelMinWidthProperty =
            DependencyProperty.Register("LabelMinWidth", typeof(double), typeof(IconButtonControl));

        /// <summary>
        /// The resource value is passed without a cast, but Register still rejects a default that
        /// is not a double, so this resource must hold a double like the two size defaults above.
        /// </summary>
        public static readonly DependencyProperty LabelFontSizeProperty =
            DependencyProperty.Register("LabelFontSize", typeof(double), typeof(IconButtonControl),
                new PropertyMetadata(Application.Current.Resources["Global.Text.Regular.Size"]));

        public static readonly DependencyProperty LabelContentProperty =
            DependencyProperty.Register("LabelContent", typeof(string), typeof(IconButtonControl));

        public static readonly DependencyProperty IsCancelProperty =
            DependencyProperty.Register("IsCancel", typeof(bool), typeof(IconButtonControl));

        public static readonly DependencyProperty ShowBorderProperty =
            DependencyProperty.Register("ShowBorder", typeof(bool), typeof(IconButtonControl));

        public static readonly DependencyProperty NoBackgroundProperty =
            DependencyProperty.Register("NoBackground", typeof(bool), typeof(IconButtonControl));

        public static readonly DependencyProperty ContentBrushProperty =
            DependencyProperty.Register("ContentBrush", typeof(Brush), typeof(IconButtonControl));

        /// <summary>
        /// This holds a resource key, not a brush. Loaded and UpdateTheme look the key up to
        /// produce ContentBrush, so a ContentBrush set directly is overwritten at those points.
        /// </summary>
        public static readonly DependencyProperty ContentBrushKeyProperty = DependencyProperty.Register(
            "ContentBrushKey", typeof(string), typeof(IconButtonControl),
            new PropertyMetadata("Global.Content.Brush"));

        /// <summary>
        /// When this is left null, OnMouseEnter skips hover recolouring entirely.
        /// </summary>
        public static readonly DependencyProperty ContentHoverBrushProperty =
            DependencyProperty.Register("ContentHoverBrush", typeof(Brush), typeof(IconButtonControl));

        public static readonly DependencyProperty IconResourceProperty =
            DependencyProperty.Register("IconResource", typeof(Icons.IconResource), typeof(IconButtonControl));

        #endregion

        #region Event Handlers

        /// <summary>
        /// The thickness stays at 1 even when no border is shown; only the brush is made
        /// transparent, so the button takes the same space either way. With ShowBorder true, the
        /// existing BorderBrush is kept.
        /// </summary>
        private void IbcButton_Loaded(object sender, RoutedEventArgs e)
        {
            _button.BorderThickness = new Thickness(1, 1, 1, 1);

            if (!ShowBorder)
            {
                _button.BorderBrush = Brushes.Transparent;
            }

            _button.Background = NoBackground ? Brushes.Transparent : (Brush)Application.Current.Resources["Button.Background.Brush"];
            // A key that is not in the application resources yields a null ContentBrush.
            ContentBrush = (Brush)Application.Current.Resources[ContentBrushKey];
        }

        /// <summary>
        /// Re-resolves ContentBrush from its key so a swapped resource set takes effect, then
        /// writes it straight onto the icon fill and label foreground, which the hover handlers
        /// also overwrite. With NoBackground the method returns early, so the transparent
        /// background from Loaded stays in place.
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
        /// A disabled inner button, or a control without a hover brush, keeps its normal colours.
        /// OnMouseLeave restores ContentBrush unconditionally, which has no visible effect when
        /// nothing was changed.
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

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            _path.Fill = ContentBrush;
            _label.Foreground = ContentBrush;
        }

        /// <summary>
        /// This runs for a press of any mouse button on the control. The control itself, rather
        /// than CommandParameter, is passed to both CanExecute and Execute, and Execute is skipped
        /// when CanExecute returns false.
        /// </summary>
        private void OnMouseClick(object sender, MouseButtonEventArgs e)
        {
            if (Command != null && Command.CanExecute(this))
            {
                Command.Execute(this);
            }
        }

        /// <summary>
        /// Re-raises the click as this control's own Click routed event, with the control as the
        /// source.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(ClickEvent, this));
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Handlers are stored through AddHandler on ClickEvent, so both XAML Click attributes and
        /// code subscriptions go through the routed-event system.
        /// </summary>
        public event RoutedEventHandler Click
        {
            add => AddHandler(ClickEvent, value);
            remove => RemoveHandler(ClickEvent, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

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

        public Thickness IconMargin
        {
            get => (Thickness)GetValue(IconMarginProperty);
            set => SetValue(IconMarginProperty, value);
        }

        public double LabelMinWidth
        {
            get => (double)GetValue(LabelMinWidthProperty);
            set => SetValue(LabelMinWidthProperty, value);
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

        public bool IsCancel
        {
            get => (bool)GetValue(IsCancelProperty);
            set => SetValue(IsCancelProperty, value);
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
