/*
 * Wraps one route waypoint and the leg that ends at it as a single editable, observable
 * passage-planning row. Waypoint values come from the waypoint, and leg values come from the leg,
 * or are null when there is none. Edits are written back to those same objects. The constructor
 * subscribes to changes on the waypoint, the leg and the leg's start waypoint, and re-raises them
 * under this row's property names. The two cumulative distances are recomputed from the whole
 * route on each read.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Chartplanner.Model;
using Chartplanner.WpfUtils;

namespace Chartplanner.Manager.PassagePlanning
{
	internal class PassagePlanningWaypoint : ObservableBase
	{
		private readonly IRoute _route;
		private readonly IWaypoint _waypoint;
		/// <summary>
		/// Null when no leg in the route ends at this waypoint; every leg-backed member checks for
		/// that.
		/// </summary>
		private readonly ILeg _leg;

		public PassagePlanningWaypoint(IRoute route, IWaypoint waypoint, ILeg leg)
		{
			_route = route;
			_waypoint = waypoint;
			_leg = leg;

			_waypoint.PropertyChanged += OnWaypointPropertyChanged;

			if (_leg != null)
			{
				_leg.PropertyChanged += OnLegPropertyChanged;
				// The leg type is stored on the leg's start waypoint, so changes there must also
				// refresh this row.
				_leg.From.PropertyChanged += OnPreviousWaypointPropertyChanged;
			}
		}

		public int Id => _waypoint.Id;

		public string Name
		{
			get => _waypoint.Name;
			set => _waypoint.Name = value;
		}

		public string Latitude => _waypoint.PositionLatString;

		public string Longitude => _waypoint.PositionLonString;

		public decimal TurnRadius
		{
			get => _waypoint.TurnRadius;
			set => _waypoint.TurnRadius = value;
		}

		public double Speed
		{
			get => _waypoint.Speed;
			set => _waypoint.Speed = value;
		}

		/// <summary>
		/// Reads and writes the type on the leg's From waypoint, not on this row's waypoint. A null
		/// value or a missing leg leaves it unchanged.
		/// </summary>
		public LegType? LegType
		{
			get => _leg?.From.LegType;
			set
			{
				if (_leg != null && value != null)
				{
					_leg.From.LegType = value.Value;
				}
			}
		}

		public bool ShouldEnableLegProperties => _leg != null;

		public double? Course => _leg?.InitialCourse;

		public double? Distance => _leg?.Distance;

		/// <summary>
		/// Recomputed on every read by walking the route; nothing is cached.
		/// </summary>
		public double AccumulatedDistance => GetAccumulatedDistance();

		public double DistanceLeft => GetDistanceLeft();

		public string Duration => _leg?.DurationString;

		public decimal? PortsideXtd
		{
			get => _leg?.PortsideXtd;
			// Setters for non-nullable leg values ignore null input instead of clearing the leg's
			// value. The draught, UKC, mast head and note setters below pass null through.
			set
			{
				if (_leg != null && value != null)
				{
					_leg.PortsideXtd = value.Value;
				}
			}
		}

		public decimal? StarboardXtd
		{
			get => _leg?.StarboardXtd;
			set
			{
				if (_leg != null && value != null)
				{
					_leg.StarboardXtd = value.Value;
				}
			}
		}

		public decimal? SafetyContour
		{
			get => _leg?.SafetyContour;
			set
			{
				if (_leg != null && value != null)
				{
					_leg.SafetyContour = value.Value;
				}
			}
		}

		public decimal? DraughtForward
		{
			get => _leg?.DraughtForward;
			set
			{
				if (_leg != null)
				{
					_leg.DraughtForward = value;
				}
			}
		}

		public decimal? DraughtAft
		{
			get => _leg?.DraughtAft;
			set
			{
				if (_leg != null)
				{
					_leg.DraughtAft = value;
				}
			}
		}

		public decimal? StaticUkc
		{
			get => _leg?.StaticUKC;
			set
			{
				if (_leg != null)
				{
					_leg.StaticUKC = value;
				}
			}
		}

		public decimal? DynamicUkc
		{
			get => _leg?.DynamicUKC;
			set
			{
				if (_leg != null)
				{
					_leg.DynamicUKC = value;
				}
			}
		}

		public decimal? MastHead
		{
			get => _leg?.Masthead;
			set
			{
				if (_leg != null)
				{
					_leg.Masthead = value;
				}
			}
		}

		public string LegReport
		{
			get => _leg?.LegReport;
			set
			{
				if (_leg != null)
				{
					_leg.LegReport = value;
				}
			}
		}

		public string LegNote2
		{
			get => _leg?.LegNote2;
			set
			{
				if (_leg != null)
				{
					_leg.LegNote2 = value;
				}
			}
		}

		private double GetAccumulatedDistance()
		{
			double distance = 0;

			// Sums the legs that end at waypoints 1 up to this one's index, skipping index 0. For
			// waypoints A, B, C with legs of 10 and 5, C gives 15 and A gives 0. A waypoint not
			// found in the route gives -1, so the loop does not run.
			int currentIndex = _route.Waypoints.IndexOf(_waypoint);

			for (int i = 1; i <= currentIndex; i++)
			{
				var previousWaypoint = _route.Waypoints[i];
				// Single throws if no leg, or more than one leg, ends at that waypoint.
				var prevLeg = _route.Legs.Single(x => x.To == previousWaypoint);
				distance += prevLeg.Distance;
			}

			return distance;
		}

		private double GetDistanceLeft()
		{
			double distance = 0;

			// Sums the legs that end after this waypoint. With the route above, A gives 15 and C
			// gives 0.
			int currentIndex = _route.Waypoints.IndexOf(_waypoint);

			for (int i = currentIndex + 1; i < _route.Waypoints.Count; i++)
			{
				var previousWaypoint = _route.Waypoints[i];
				var prevLeg = _route.Legs.Single(x => x.To == previousWaypoint);
				distance += prevLeg.Distance;
			}

			return distance;
		}

		private void OnWaypointPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Forwarding the raw name works because Name, TurnRadius and Speed share the
			// waypoint's property names. The position strings have to be mapped to Latitude and
			// Longitude.
			RaisePropertyChanged(e.PropertyName);

			switch (e.PropertyName)
			{
				case nameof(IWaypoint.PositionLatString):
					RaisePropertyChanged(nameof(Latitude));
					break;
				case nameof(IWaypoint.PositionLonString):
					RaisePropertyChanged(nameof(Longitude));
					break;
			}
		}

		private void OnPreviousWaypointPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// nameof(LegType) yields the same string as the waypoint's own property name, so only
			// leg-type changes are passed on.
			if (e.PropertyName == nameof(LegType))
			{
				RaisePropertyChanged(nameof(LegType));
			}
		}

		private void OnLegPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The raw name covers the properties that share the leg's names; the cases below cover
			// the ones named differently here.
			RaisePropertyChanged(e.PropertyName);

			switch (e.PropertyName)
			{
				case nameof(ILeg.InitialCourse):
					RaisePropertyChanged(nameof(Course));
					break;
				case nameof(ILeg.StaticUKC):
					RaisePropertyChanged(nameof(StaticUkc));
					break;
				case nameof(ILeg.DynamicUKC):
					RaisePropertyChanged(nameof(DynamicUkc));
					break;
				case nameof(ILeg.Masthead):
					RaisePropertyChanged(nameof(MastHead));
					break;
				// A new distance changes this row's accumulated total and its duration, so only
				// those two are raised here.
				case nameof(ILeg.Distance):
					RaisePropertyChanged(nameof(AccumulatedDistance));
					RaisePropertyChanged(nameof(Duration));
					break;
			}
		}
	}
}
