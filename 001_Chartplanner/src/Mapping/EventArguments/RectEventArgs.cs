/*
 * Event data wrapping one WPF Rect value, copied in at construction.
 */
using System;
using System.Windows;

namespace Chartplanner.Mapping.EventArguments
{
    public class RectEventArgs : EventArgs
    {
        public RectEventArgs(Rect rect)
        {
            Rect = rect;
        }

        public Rect Rect { get; }
    }
}
