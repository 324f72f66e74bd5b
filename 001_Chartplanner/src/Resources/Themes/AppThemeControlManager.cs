using System;
using System.Collections.Generic;

namespace Chartplanner.Resources.Themes
{
    /// <summary>
    /// Keeps the elements that follow the theme. They are held weakly, so a registered control or
    /// visual that is no longer used is not kept alive by the registration.
    /// </summary>
    internal static class AppThemeControlManager
    {
        private static readonly List<WeakReference<IThemeHandler>> _handlers = new List<WeakReference<IThemeHandler>>();

        public static void Register(IThemeHandler themeHandler)
        {
            lock (_handlers)
            {
                _handlers.Add(new WeakReference<IThemeHandler>(themeHandler));
            }
        }

        /// <summary>
        /// Calls UpdateTheme on every registered handler that still lives, in the order they
        /// registered.
        /// </summary>
        public static void UpdateTheme()
        {
            var handlers = new List<IThemeHandler>();
            lock (_handlers)
            {
                _handlers.RemoveAll(w => !w.TryGetTarget(out _));
                foreach (var weakHandler in _handlers)
                {
                    if (weakHandler.TryGetTarget(out var handler))
                    {
                        handlers.Add(handler);
                    }
                }
            }

            foreach (var handler in handlers)
            {
                handler.UpdateTheme();
            }
        }
    }
}
