using System.Windows.Controls;

namespace ChartplannerMapping.Tooltips
{
    /// <summary>
    /// Shown over a waypoint or leg while the map is in point selection mode: the route is edited
    /// in route mode only.
    /// </summary>
    public partial class RouteModeTooltip : UserControl
    {
        public RouteModeTooltip()
        {
            InitializeComponent();
        }
    }
}
