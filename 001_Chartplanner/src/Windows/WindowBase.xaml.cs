/*
 * Base class for the app's windows that applies a shared style with a custom title bar and adds
 * dependency properties for its icon, close button visibility and a custom close command.
 */
using System.Windows;
using System.Windows.Input;
using Chartplanner.UserControls.Icons;

namespace Chartplanner.Windows
{
    public class WindowBase : Window
    {
        /// <summary>
        /// Takes the "WindowBase" style of the application resources, whose title bar replaces the
        /// system one: the window closes through its own close button and moves by dragging.
        /// </summary>
        public WindowBase()
        {
            SetResourceReference(StyleProperty, "WindowBase");
            // The close command is bound here rather than per window, so every window derived from
            // this one answers it.
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, (s, e) => Close()));
            // Any left-button press that reaches the window unhandled starts a drag.
            MouseLeftButtonDown += (s, e) => DragMove();
        }

        /// <summary>
        /// Registered without metadata, so it defaults to null.
        /// </summary>
        public static readonly DependencyProperty IconResourceProperty =
            DependencyProperty.Register("IconResource", typeof(IconResource), typeof(WindowBase));

        public IconResource IconResource
        {
            get { return (IconResource)GetValue(IconResourceProperty); }
            set { SetValue(IconResourceProperty, value); }
        }

        /// <summary>
        /// Defaults to true; a window must set it to false explicitly.
        /// </summary>
        public static readonly DependencyProperty ShowCloseButtonProperty =
            DependencyProperty.Register("ShowCloseButton", typeof(bool), typeof(WindowBase), new PropertyMetadata(true));

        public bool ShowCloseButton
        {
            get { return (bool)GetValue(ShowCloseButtonProperty); }
            set { SetValue(ShowCloseButtonProperty, value); }
        }

        /// <summary>
        /// Defaults to null.
        /// </summary>
        public static readonly DependencyProperty CustomCloseCommandProperty =
            DependencyProperty.Register("CustomCloseCommand", typeof(ICommand), typeof(WindowBase), new PropertyMetadata(null));

        public ICommand CustomCloseCommand
        {
            get { return (ICommand)GetValue(CustomCloseCommandProperty); }
            set { SetValue(CustomCloseCommandProperty, value); }
        }
    }
}
