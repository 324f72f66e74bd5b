/*
 * Draws a ground overlay as a rectangle in projected map space, rotated about its centre. It draws
 * either the selected image at reduced opacity or a styled box with the overlay's name. The box is
 * projected once from the overlay's lat/lon corners, and Render multiplies it by the current
 * scale. A change to the overlay's SelectedImage triggers a redraw. An optional framework element
 * is hosted as a child and arranged into the same scaled rectangle.
 */
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Chartplanner.Model;

namespace ChartplannerMapping.Visuals
{
	internal class KmlGroundOverlayVisual : MappingVisual
	{
		private static readonly Typeface _typeFace = new Typeface("Tahoma");

		/// <summary>
		/// Set only in the constructor from the projected top-left and bottom-right corners; it is
		/// unscaled, so Bounds and ProjectedCoverage share map units.
		/// </summary>
		private Rect _projectedBox;

		/// <summary>
		/// Built on the first render that shows a label and reused after that, so later changes to
		/// the name or label style do not alter it.
		/// </summary>
		private FormattedText _formattedText;

		public GroundOverlay GroundOverlay { get; private set; }
		public FrameworkElement FrameworkElement { get; private set; }
		
		internal KmlGroundOverlayVisual(GroundOverlay groundOverlay)
		{
			GroundOverlay = groundOverlay;
			groundOverlay.PropertyChanged += groundOverlay_PropertyChanged;
			_projectedBox = new Rect(
				MercatorProjection.Project(GroundOverlay.LatLonBox.TopLeft),
				MercatorProjection.Project(GroundOverlay.LatLonBox.BottomRight));
		}

		internal KmlGroundOverlayVisual(GroundOverlay groundOverlay, FrameworkElement frameworkElement)
			: this(groundOverlay)
		{
			FrameworkElement = frameworkElement;
			Children.Add(frameworkElement);
		}

		public override Rect Bounds => _projectedBox;

		internal override Geometry[] ProjectedCoverage => new Geometry[] { new RectangleGeometry(_projectedBox) };

		protected override void Render()
		{
			// Scales the projected box to screen units: a box at X 0.2 with width 0.1 at scale
			// 1000 becomes X 200, width 100, giving a centre X of 250.
			Rect rect = new Rect(_projectedBox.X * _scale, _projectedBox.Y * _scale, _projectedBox.Width * _scale, _projectedBox.Height * _scale);
			ScaledProjectedCenterX = rect.X + 0.5 * rect.Width;

			// Rotation in degrees about the scaled rectangle's centre, applied to everything drawn
			// below.
			RotateTransform transform = new RotateTransform(GroundOverlay.Rotation, rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);

			using (DrawingContext context = RenderOpen())
			{
				context.PushTransform(transform);

				if (GroundOverlay.Images != null)
				{
					// The pushed opacity stays in effect until the context is closed, so it
					// applies to the image drawn next.
					context.PushOpacity(0.65);
					context.DrawImage(GroundOverlay.Images[GroundOverlay.SelectedImage], rect);
				}
				else
				{
					context.DrawRectangle(GroundOverlay.Style.PolyStyle.Brush, GroundOverlay.Style.LineStyle.Pen, rect);
					if (GroundOverlay.Style.LabelStyle.Scale > 0)
					{
						if (_formattedText == null)
							_formattedText = new FormattedText(GroundOverlay.Name, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _typeFace, 10 * GroundOverlay.Style.LabelStyle.Scale, GroundOverlay.Style.LabelStyle.Brush);
						context.DrawText(_formattedText, rect.TopLeft);
					}
				}
			}

			// Arrange happens outside the drawing context, so the hosted element gets the
			// unrotated scaled rectangle.
			FrameworkElement?.Arrange(rect);
		}

		private void groundOverlay_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only an image switch redraws; other property changes leave the drawing as it is.
			if (e.PropertyName == nameof(GroundOverlay.SelectedImage))
				Render();
		}
	}
}
