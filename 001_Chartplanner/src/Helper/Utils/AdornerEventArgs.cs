/*
 * Carries an update request from a badge to the controller: the adorner, its element, the
 * visibility wanted and, for traffic badges, the new status.
 */
using Chartplanner.Helper.Net.Enums;
using System;
using System.Windows;
using System.Windows.Documents;

namespace Chartplanner.Helper.Utils
{
    public class AdornerEventArgs : EventArgs
    {
        public Adorner Adorner { get; set; }
        public UIElement AdornedElement { get; set; }
        public HealthStatus HealthStatus { get; set; }
        public bool IsVisible { get; set; }
    }
}
