/*
 * Models one route leg between two waypoints and keeps its drawn points, initial and final course
 * and distance in step with them. UpdatePoints recomputes all of these from the endpoint
 * positions, with X as longitude and Y as latitude in degrees. It runs on construction, when an
 * endpoint is replaced and whenever either endpoint raises PropertyChanged. The From waypoint's
 * LegType selects rhumb-line or great-circle maths, and its Speed drives Duration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Chartplanner.Manager.Settings;
using Chartplanner.WpfUtils;
using Math = System.Math;

namespace Chartplanner.Model
{
    public class Leg : ObservableBase, ILeg
    {

        public List<Point> Points { get; }
        public List<Publication> Publications { get; set; } = new List<Publication>();

        /// <summary>
        /// Endpoints are assigned before UpdatePoints because it reads From and To. The leg then
        /// subscribes to both waypoints' PropertyChanged events.
        /// </summary>
        public Leg(IWaypoint from, IWaypoint to)
        {
            _from = from ?? throw new ArgumentNullException(nameof(from));
            _to = to ?? throw new ArgumentNullException(nameof(to));
            Points = new List<Point>();
            UpdatePoints();
            _from.PropertyChanged += OnWaypoint_PropertyChanged;
            _to.PropertyChanged += OnWaypoint_PropertyChanged;
        }

        /// <summary>
        /// Unsubscribes from the old waypoint first so that a replaced waypoint no longer triggers
        /// recalculation. It then recomputes with the new endpoint before notifying.
        /// </summary>
        public IWaypoint From
        {
            get => _from;
            set
            {
                if (_from != null)
                    _from.PropertyChanged -= OnWaypoint_PropertyChanged;
                _from = value ?? throw new ArgumentNullException(nameof(value));
                _from.PropertyChanged += OnWaypoint_PropertyChanged;
                UpdatePoints();
                RaisePropertyChanged(nameof(From));
            }
        }

        public IWaypoint To
        {
            get => _to;
            set
            {
                if (_to != null)
                    _to.PropertyChanged -= OnWaypoint_PropertyChanged;
                _to = value ?? throw new ArgumentNullException(nameof(value));
                _to.PropertyChanged += OnWaypoint_PropertyChanged;
                UpdatePoints();
                RaisePropertyChanged(nameof(To));
            }
        }

        public string InitialCourseString => $"{InitialCourse:0.0} °";

        public string FinalCourseString => $"{FinalCourse:0.0} °";

        /// <summary>
        /// Negative angles are wrapped by adding 360, so an Atan2 result of -45 is stored as 315;
        /// values of 360 or more are left as they are.
        /// </summary>
        public double InitialCourse
        {
            get => _initialCourse;
            private set
            {
                while (value < 0)
                    value += 360;
                if (_initialCourse != value)
                {
                    _initialCourse = value;
                    RaisePropertyChanged(nameof(InitialCourse));
                }
            }
        }

        public double FinalCourse
        {
            get => _finalCourse;
            private set
            {
                while (value < 0)
                    value += 360;
                if (_finalCourse != value)
                {
                    _finalCourse = value;
                    RaisePropertyChanged(nameof(FinalCourse));
                }
            }
        }

        public string DistanceString => $"{Distance:0.0} NM";

        public string DurationString => Duration.ToString("dd\\.hh\\:mm");

        /// <summary>
        /// Computed on every read and never notified. Uses From.Speed when positive, otherwise the
        /// DefaultSpeed setting. Example: 12.5 NM at 10 gives 75 minutes, shown as 00.01:15. The
        /// int cast truncates fractional minutes.
        /// </summary>
        public TimeSpan Duration
        {
            get
            {
                var speed = From.Speed > 0 ?
                    From.Speed :
                    VesselSettingsManager.GetSetting<int>(v => v.DefaultSpeed);

                var minutes = 60 * Distance / speed;

                return new TimeSpan(0, (int)minutes, 0);
            }
        }

        public double Distance
        {
            get => _distance;
            private set
            {
                if (_distance != value)
                {
                    _distance = value;
                    RaisePropertyChanged(nameof(Distance));
                }
            }
        }

        public decimal StarboardXtd
        {
            get => _starboardXtd;
            set
            {
                if (_starboardXtd != value)
                {
                    _starboardXtd = value;
                    RaisePropertyChanged(nameof(StarboardXtd));
                }
            }
        }
        public decimal PortsideXtd
        {
            get => _portsideXtd;
            set
            {
                if (_portsideXtd != value)
                {
                    _portsideXtd = value;
                    RaisePropertyChanged(nameof(PortsideXtd));
                }
            }
        }

        public decimal SafetyContour
        {
            get => _safetyContour;
            set
            {
                if (_safetyContour != value)
                {
                    _safetyContour = value;
                    RaisePropertyChanged(nameof(SafetyContour));
                }
            }
        }

        public decimal? DraughtForward
        {
            get => _draughtForward;
            set
            {
                if (_draughtForward != value)
                {
                    _draughtForward = value;
                    RaisePropertyChanged(nameof(DraughtForward));
                }
            }
        }
        public decimal? DraughtAft
        {
            get => _draughtAft;
            set
            {
                if (_draughtAft != value)
                {
                    _draughtAft = value;
                    RaisePropertyChanged(nameof(DraughtAft));
                }
            }
        }
        public decimal? StaticUKC
        {
            get => _staticUKC;
            set
            {
                if (_staticUKC != value)
                {
                    _staticUKC = value;
                    RaisePropertyChanged(nameof(StaticUKC));
                }
            }
        }
        public decimal? DynamicUKC
        {
            get => _dynamicUKC;
            set
            {
                if (_dynamicUKC != value)
                {
                    _dynamicUKC = value;
                    RaisePropertyChanged(nameof(DynamicUKC));
                }
            }
        }
        public decimal? Masthead
        {
            get => _masthead;
            set
            {
                if (_masthead != value)
                {
                    _masthead = value;
                    RaisePropertyChanged(nameof(Masthead));
                }
            }
        }
        public string LegReport
        {
            get => _legReport;
            set
            {
                if (_legReport != value)
                {
                    _legReport = value;
                    RaisePropertyChanged(nameof(LegReport));
                }
            }
        }
        public string LegInfo
        {
            get => _legInfo;
            set
            {
                if (_legInfo != value)
                {
                    _legInfo = value;
                    RaisePropertyChanged(nameof(LegInfo));
                }
            }
        }

        public string LegNote1
        {
            get => _legNote1;
            set
            {
                if (_legNote1 != value)
                {
                    _legNote1 = value;
                    RaisePropertyChanged(nameof(LegNote1));
                }
            }
        }
        public string LegNote2
        {
            get => _legNote2;
            set
            {
                if (_legNote2 != value)
                {
                    _legNote2 = value;
                    RaisePropertyChanged(nameof(LegNote2));
                }
            }
        }


        private IWaypoint _from;
        private IWaypoint _to;
        private decimal _starboardXtd = .3m;
        private decimal _portsideXtd = .3m;
        private decimal _safetyContour = 15;
        private double _initialCourse;
        private double _finalCourse;
        private double _distance;
        private decimal? _draughtForward;
        private decimal? _draughtAft;
        private decimal? _staticUKC;
        private decimal? _dynamicUKC;
        private decimal? _masthead;
        private string _legReport;
        private string _legInfo;
        private string _legNote1;
        private string _legNote2;

        /// <summary>
        /// Any property change on either waypoint, not only Position or LegType, triggers a full
        /// recompute.
        /// </summary>
        private void OnWaypoint_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdatePoints();
        }

        private void UpdatePoints()
        {
            var from = From.Position; // NOTE: de "from.Position" staat in lat/lon
            var to = To.Position;



            // Makes the leg take the shorter way across the 180° meridian. Point is a struct, so
            // shifting these copies leaves the waypoints untouched. The sign of the midpoint
            // longitude decides which end moves by 360. Example: from 170 to -170 gives lon -340;
            // the midpoint 170 - 170 = 0 is not negative, so from becomes -190 and lon becomes 20,
            // an eastward leg.
            var lon = to.X - from.X;
            if (lon > 180)
            {
                if (from.X + 0.5 * lon < 0)
                    from.X += 360;
                else // from.X + 0.5 * lon >= 0
                    to.X -= 360;
                lon -= 360;
            }
            else if (lon < -180)
            {
                if (from.X + 0.5 * lon < 0)
                    to.X += 360;
                else // from.X + 0.5 * lon >= 0
                    from.X -= 360;
                lon += 360;
            }

            Points.Clear();
            Points.Add(from);



            // mer is the Mercator latitude difference in radians, and Atan2 of the longitude
            // difference against it gives the constant course. Only the two endpoints go into
            // Points. Distance in degrees is dLat / cos(course). Near east or west, that division
            // is unstable, so the longitude difference scaled by cos(latitude) is used instead.
            // Times 60 gives NM; (0,0) to (0,1) gives course 0 and 60 NM.
            if (From.LegType == LegType.RhumbLine)
            {
                var mer = Math.Log(
                    Math.Tan(Math.PI / 4 + 0.5 * to.Y * Math.PI / 180) /
                    Math.Tan(Math.PI / 4 + 0.5 * from.Y * Math.PI / 180));
                var course = Math.Atan2(lon * Math.PI / 180, mer);
                var cos = Math.Cos(course);
                var nm = Math.Abs(cos) > 0.0001 ?
                    (to.Y - from.Y) / cos :
                    Math.Abs(lon) *
                    Math.Cos(from.Y * Math.PI / 180);
                InitialCourse = FinalCourse = course * 180 / Math.PI;
                Distance = 60 * nm;
            }
            else
            {
                // One intermediate point per 2° of longitude, and the loop adds numOfPoints - 1 of
                // them. A 20° difference gives nine points at 2° steps. Below 4° none are added.
                var numOfPoints = (int)(0.5 * Math.Abs(lon));

                lon *= Math.PI / 180;
                var lon1 = from.X * Math.PI / 180;
                var lat1 = from.Y * Math.PI / 180;
                var lat2 = to.Y * Math.PI / 180;
                var sinLon = Math.Sin(lon);
                var cosLon = Math.Cos(lon);
                var sinLat1 = Math.Sin(lat1);
                var sinLat2 = Math.Sin(lat2);
                var cosLat1 = Math.Cos(lat1);
                var cosLat2 = Math.Cos(lat2);
                var courseRad = Math.Atan2(sinLon * cosLat2,
                    cosLat1 * sinLat2 - sinLat1 * cosLat2 * cosLon);
                var sinCourse = Math.Sin(courseRad);
                var cosCourse = Math.Cos(courseRad);
                var cor1 = cosLat1 * sinCourse;
                for (var i = 1; i < numOfPoints; i++)
                {
                    // cor2 is point i's longitude offset from the start. Atan2 yields the latitude
                    // at which the great circle leaving the start on courseRad reaches that
                    // longitude.
                    var cor2 = lon * i / numOfPoints;

                    var latRad = FixLatitude(Math.Atan2(sinLat1 * Math.Cos(cor2) * sinCourse +
                                                        Math.Sin(cor2) * cosCourse, cor1));
                    var pt = new Point((lon1 + cor2) * 180 / Math.PI, latRad * 180 / Math.PI);
                    Points.Add(pt);
                }
                InitialCourse = courseRad * 180 / Math.PI;
                // Central angle by the spherical law of cosines, converted to degrees and then to
                // NM at 60 per degree.
                Distance = 60 * Math.Acos(sinLat1 * sinLat2 + cosLat1 *
                                          cosLat2 * cosLon) * 180 / Math.PI;
                // The azimuth from the destination back to the start, turned by 180° to give the
                // heading on arrival.
                FinalCourse = (180 + Math.Atan2(-sinLon * cosLat1, cosLat2 * sinLat1 - sinLat2 * cosLat1 * cosLon) * 180 / Math.PI);
            }

            Points.Add(to);

            // Points is refilled in place, so this notification is what tells bindings that the
            // same list changed.
            RaisePropertyChanged(nameof(Points));
        }

        /// <summary>
        /// Atan2 returns -π..π, but a latitude must lie in -π/2..π/2. Because tan repeats every π,
        /// shifting by π keeps the same tangent; this matters for westward courses, where cor1 is
        /// negative.
        /// </summary>
        private static double FixLatitude(double latitude)
        {
            if (latitude > Math.PI / 2)
                return latitude - Math.PI;
            return latitude < -Math.PI / 2 ? latitude + Math.PI : latitude;
        }

    }
}
