/*
 * Event data carrying a new WPF Size, exposed as NewSize and fixed at construction.
 */
using System;
using System.Windows;

namespace Chartplanner.Mapping.EventArguments
{
    public class SizeChangedEventArgs : EventArgs
    {
        public SizeChangedEventArgs(Size size)
        {
            NewSize = size;
        }

        public Size NewSize { get; }
    }
}
