/*
 * Wraps one S-57 feature found by a route check, together with the Run it came from and the leg
 * number, for display and map navigation. The constructor copies the feature's attributes into a
 * dictionary, which feeds both text forms. NavigateToFeature centres the map view on a point
 * derived from the Run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Chartplanner.EncViewer.RouteChecks.Models;
using Chartplanner.Mapping.Data;
using ENCX;

namespace Chartplanner.EncViewer.RouteChecks
{
	internal class RouteCheckItemViewModel
	{
		private readonly S57FeatureInfo _s57FeatureInfo;
		private readonly Run _run;
		private readonly MapView _mapView;

		public IDictionary<string, string> Attributes { get; } = new Dictionary<string, string>();

		public RouteCheckItemViewModel(S57FeatureInfo s57FeatureInfo, Run run, MapView mapView, int legId)
		{
			_s57FeatureInfo = s57FeatureInfo;
			_run = run;
			Leg = legId;
			_mapView = mapView;

			foreach (S57AttributeValue attribute in s57FeatureInfo.Attributes)
			{
				// Dictionary.Add throws if two attributes share a name.
				Attributes.Add(attribute.Attribute.Name, attribute.Value);
			}
		}

		public S57FeatureIdentifier S57FeatureId => _s57FeatureInfo.FeatureID;

		public string Title => _s57FeatureInfo.ObjectClass.Description;

		public int Leg { get; set; }

		public string AttributesSingleLineText => GetAttributesText("; ");

		public string AttributesDetailedText => GetAttributesText(Environment.NewLine);

		internal void NavigateToFeature()
		{
			var location = GetCoordinates();
			if (location.HasValue)
			{
				_mapView.SetPosition(location.Value);
			}
		}

		/// <summary>
		/// Prefers the point feature's location; otherwise the midpoint of Start and End, e.g.
		/// (2,4) and (4,8) give (3,6); otherwise whichever end exists. If none exists it returns
		/// null, and NavigateToFeature then does nothing.
		/// </summary>
		private Point? GetCoordinates()
		{
			var location = _run.GetPoint(r => r.PtFeature);
			if (!location.HasValue)
			{
				var startPoint = _run.GetPoint(r => r.Start);
				var endPoint = _run.GetPoint(r => r.End);
				if (startPoint.HasValue && endPoint.HasValue)
				{
					location = new Point((startPoint.Value.X + endPoint.Value.X) / 2, (startPoint.Value.Y + endPoint.Value.Y) / 2);
				}
				else if (startPoint.HasValue)
				{
					location = startPoint;
				}
				else if (endPoint.HasValue)
				{
					location = endPoint;
				}
			}

			return location;
		}

		/// <summary>
		/// Joins the pairs in the dictionary's enumeration order: A=1 and B=2 with "; " give "A: 1;
		/// B: 2".
		/// </summary>
		private string GetAttributesText(string seperator)
		{
			var attributeStrings = Attributes.Select(x => $"{x.Key}: {x.Value}");
			return string.Join(seperator, attributeStrings);
		}
	}
}
