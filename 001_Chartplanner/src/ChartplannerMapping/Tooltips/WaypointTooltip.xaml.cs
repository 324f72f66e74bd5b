using System.Windows.Controls;

namespace ChartplannerMapping.Tooltips
{
    /// <summary>
    /// Hover details of a waypoint in route mode. The DataContext is the hovered WaypointVisual.
    /// </summary>
    public partial class WaypointTooltip : UserControl
    {
        public WaypointTooltip()
        {
            InitializeComponent();
        }
    }
}
