/*
 * Holds a route waypoint's position (X longitude, Y latitude), leg type, speed and descriptive
 * values, and raises PropertyChanged only when a value actually changes. Position, leg type and
 * speed changes also raise a plain event afterwards, and notify the display strings derived from
 * them. Position text comes from one static PointToPositionConverter shared by all instances.
 */
using System;
using System.Windows;
using Chartplanner.Rtz.Common.Models;
using Chartplanner.WpfUtils;
using Chartplanner.WpfConverters;
using System.Globalization;

namespace Chartplanner.Model
{
    public class Waypoint : ObservableBase, IWaypoint
    {
        public event EventHandler OnPositionChanged;
        public event EventHandler OnLegTypeChanged;
        public event EventHandler OnSpeedChanged;

        public Waypoint(Point position, LegType legType, double speed)
        {
            _position = position;
            _legType = legType;
            _speed = speed;
        }

        public double Speed
        {
            get => _speed;
            set
            {
                if (_speed != value)
                {
                    _speed = value;
                    RaisePropertyChanged(nameof(Speed));
                    // Fires after PropertyChanged, so listeners on that event, such as Leg, have
                    // already recomputed.
                    OnSpeedChanged?.Invoke(this, new EventArgs());
                }
            }
        }

        public int Id
        {
            get => _id;
            set
            {
                if (_id != value)
                {
                    _id = value;
                    RaisePropertyChanged(nameof(Id));
                    // Name is notified as well because its default text is built from Id.
                    RaisePropertyChanged(nameof(Name));
                }
            }
        }

        public int Revision
        {
            get => _revision;
            set
            {
                if (_revision != value)
                {
                    _revision = value;
                    RaisePropertyChanged(nameof(Revision));
                }
            }
        }

        /// <summary>
        /// An unset name reads as WP plus Id. Setting exactly that text stores null, so the name
        /// keeps following Id: with Id 3, setting WP3 and then changing Id to 5 makes Name read
        /// WP5.
        /// </summary>
        public string Name
        {
            get => _name ?? $"WP{Id}";
            set
            {
                if (_name != value)
                {
                    _name = value;
                    if (_name == $"WP{Id}")
                        _name = null;
                    RaisePropertyChanged(nameof(Name));
                }
            }
        }

        private decimal _turnRadius = 1.4m;

        public decimal TurnRadius
        {
            get => _turnRadius;
            set
            {
                if (_turnRadius != value)
                {
                    _turnRadius = value;
                    RaisePropertyChanged(nameof(TurnRadius));
                }
            }
        }

        public DateTime ETA
        {
            get => _eta;
            set
            {
                if (_eta != value)
                {
                    _eta = value;
                    RaisePropertyChanged(nameof(ETA));
                }
            }
        }

        public string PositionString =>
            (string)_pointToPositionConverter.Convert(Position, typeof(string), null,
                CultureInfo.CurrentCulture);

        public string PositionLonString =>
            (string)_pointToPositionConverter.ConvertLon(Position, typeof(string), null,
                CultureInfo.CurrentCulture);

        public string PositionLatString =>
            (string)_pointToPositionConverter.ConvertLat(Position, typeof(string), null,
                CultureInfo.CurrentCulture);


        public Point Position
        {
            get => _position;
            set
            {
                if (_position != value)
                {
                    _position = value;
                    // PositionString and DecimalPositionString are notified here, like the latitude
                    // and longitude strings.
                    RaisePropertyChanged(nameof(Position));
                    RaisePropertyChanged(nameof(PositionString));
                    RaisePropertyChanged(nameof(DecimalPositionString));
                    RaisePropertyChanged(nameof(PositionLatString));
                    RaisePropertyChanged(nameof(PositionLonString));
                    OnPositionChanged?.Invoke(this, new EventArgs());
                }
            }
        }

        public LegType LegType
        {
            get => _legType;
            set
            {
                if (_legType != value)
                {
                    _legType = value;
                    RaisePropertyChanged(nameof(LegType));
                    RaisePropertyChanged(nameof(LegTypeString));
                    OnLegTypeChanged?.Invoke(this, new EventArgs());
                }
            }
        }

        public string LegTypeString
        {
            get
            {
                switch (LegType)
                {
                    case LegType.GreatCircle:
                        return "Great circle";
                    default:
                        return "Rhumb line";
                }
            }
        }

        /// <summary>
        /// Invariant culture keeps a dot as the decimal separator whatever the user's locale.
        /// </summary>
        public string DecimalPositionString =>
            $"lat={Position.Y.ToString(CultureInfo.InvariantCulture)} lon={Position.X.ToString(CultureInfo.InvariantCulture)}";

        private static readonly PointToPositionConverter _pointToPositionConverter =
            new PointToPositionConverter();

        private double _speed;
        private int _id;
        private int _revision;
        private string _name;
        private DateTime _eta;
        private Point _position;
        private LegType _legType;

        public Chartplanner.Rtz.Common.Models.IWaypoint ImportedRtzWaypoint { get; set; }

    }
}
