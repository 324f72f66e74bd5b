/*
 * Builds frozen pens, one per visual state, that share one colour and differ only in thickness.
 * Get looks up the pen for a state, falling back to Normal the same way the brush set does.
 */
using System.Windows.Media;

namespace Chartplanner.Mapping.Functions
{
	public struct Pens
	{
		public Pen Transparant;
		public Pen Normal;
		public Pen Highlighted;
		public Pen Selected;
		public Pen Attention;

		public Pen Get(VisualState brushState)
		{
			switch (brushState)
			{
				case VisualState.Transparant: return Transparant;
				case VisualState.Normal: return Normal;
				case VisualState.Highlighted: return Highlighted;
				case VisualState.Selected: return Selected;
				case VisualState.Attention: return Attention;
			}

			// Any state value that no case matches falls back to the Normal pen.
			return Normal;
		}
	}

	public static class CreatePens
	{
		public static Pens Create(
			Color color,
			double nomalPenThickness,
			double highlightedPenThickness,
			double selectedPenThickness,
			double attentionPenThickness)
		{
			var colorBrush = new SolidColorBrush(color);
			Pens result;
			// A zero-thickness transparent pen draws nothing, whatever colour was passed in.
			var transparant = new Pen(Brushes.Transparent, 0);
			transparant.Freeze();
			result.Transparant = transparant;

			var normal = new Pen(colorBrush, nomalPenThickness);
			normal.Freeze();
			result.Normal = normal;

			var highlighted = new Pen(colorBrush, highlightedPenThickness);
			highlighted.Freeze();
			result.Highlighted = highlighted;

			var selected = new Pen(colorBrush, selectedPenThickness);
			selected.Freeze();
			result.Selected = selected;

			var attention = new Pen(colorBrush, attentionPenThickness);
			attention.Freeze();
			result.Attention = attention;

			return result;
		}
	}
}
