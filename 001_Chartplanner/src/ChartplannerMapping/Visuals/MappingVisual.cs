/*
 * Base for map visuals. It redraws through the abstract Render whenever State changes or Scale
 * moves by more than 0.1. UpdateVisual shifts the visual one map width left or right when its
 * centre lies more than mapCenter away from the view's centre.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace ChartplannerMapping.Visuals
{
	public abstract class MappingVisual : DrawingVisual
	{
		private VisualState _state;
		protected double _scale;

		public abstract Rect Bounds { get; }

		public VisualState State
		{
			get { return _state; }
			set
			{
				if (State != value)
				{
					_state = value;
					Render();
				}
			}
		}

		public double Scale
		{
			get { return _scale; }
			set
			{
				if (Math.Abs(_scale - value) > 0.1)
				{
					_scale = value;
					Render();
				}
			}
		}

		public double ScaledProjectedCenterX { get; protected set; }

		public virtual void UpdateVisual(double mapSize, double mapCenter, double scaledProjectedCenterX)
		{
			Scale = mapSize;

			// Example: mapSize 1000, mapCenter 500, own centre 900 against view 100 gives an
			// offset of 800, so the visual shifts by -1000.
			double offset = ScaledProjectedCenterX - scaledProjectedCenterX;

			Offset = (offset > mapCenter) ? new Vector(-mapSize, 0) :
				(offset < -mapCenter) ? new Vector(mapSize, 0) : new Vector(0, 0);
		}

		protected abstract void Render();

		internal abstract Geometry[] ProjectedCoverage { get; }
	}
}
