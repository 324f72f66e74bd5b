using System.Windows.Controls;

namespace ChartplannerMapping.Tooltips
{
    /// <summary>
    /// Hover details of a leg in route mode. The DataContext is the hovered LegVisual.
    /// </summary>
    public partial class LegTooltip : UserControl
    {
        public LegTooltip()
        {
            InitializeComponent();
        }
    }
}
