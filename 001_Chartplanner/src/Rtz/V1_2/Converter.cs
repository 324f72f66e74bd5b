using System.Linq;
using Chartplanner.Rtz.Common;
using Chartplanner.Rtz.Common.Models;
using Chartplanner.Rtz.V1_2.Models;

namespace Chartplanner.Rtz.V1_2
{
    /// <summary>
    /// Converter for RTZ version 1.2 files.
    /// </summary>
    public class Converter : RtzConverter
    {
        /// <summary>
        /// Initializes a new instance of the Converter for version 1.2.
        /// </summary>
        public Converter() : base(RtzVersion.V1_2)
        {
        }

        /// <summary>
        /// Creates a v1.2 route model.
        /// </summary>
        protected override IRtzRoute CreateRoute(string routeName)
        {
            // Each factory method below returns v1.2 model types. The v1.2 serializer and the
            // interface setters cast to these concrete types, so returning a type from another
            // version would fail there.
            return new Models.Route(routeName);
        }

        /// <summary>
        /// Creates a v1.2 waypoint model.
        /// </summary>
        protected override IWaypoint CreateWaypoint(int id, decimal latitude, decimal longitude)
        {
            // The id is cast unchecked to uint, so a negative id wraps to a large value. For
            // example, -1 becomes 4294967295.
            return new Waypoint((uint)id, new Position(latitude, longitude));
        }

        /// <summary>
        /// Creates a v1.2 leg model.
        /// </summary>
        protected override ILeg CreateLeg(GeometryType geometryType)
        {
            return new Leg
            {
                GeometryType = geometryType
            };
        }

        /// <summary>
        /// Creates a v1.2 route info model.
        /// </summary>
        protected override IRouteInfo CreateRouteInfo()
        {
            return new Models.RouteInfo();
        }

        /// <summary>
        /// Creates a v1.2 waypoints model.
        /// </summary>
        protected override IWaypoints CreateWaypoints()
        {
            return new Models.Waypoints();
        }

        /// <summary>
        /// Creates a v1.2 schedules model.
        /// </summary>
        protected override Common.Models.ISchedules CreateSchedules()
        {
            return new Models.Schedules();
        }

        /// <summary>
        /// Creates a v1.2 default waypoint model.
        /// </summary>
        protected override IDefaultWaypoint CreateDefaultWaypoint()
        {
            return new Models.DefaultWaypoint();
        }

        /// <summary>
        /// Creates a v1.2 schedule model.
        /// </summary>
        protected override Common.Models.ISchedule CreateSchedule(uint id, string name)
        {
            return new Models.Schedule(id, name);
        }

        /// <summary>
        /// Creates a v1.2 manual model.
        /// </summary>
        protected override Common.Models.IManual CreateManual()
        {
            return new Models.Manual();
        }

        /// <summary>
        /// Creates a v1.2 calculated model.
        /// </summary>
        protected override Common.Models.ICalculated CreateCalculated()
        {
            return new Models.Calculated();
        }

        /// <summary>
        /// Copies extensions from source model (same format, just copy).
        /// </summary>
        protected override Chartplanner.Rtz.Common.Models.IExtensions CopyExtensions(Chartplanner.Rtz.Common.Models.IExtensions sourceExtensions)
        {
            // A null source gives null rather than an empty Extensions object, so the extensions
            // element is left out on output.
            if (sourceExtensions == null)
            {
                return null;
            }

            // A non-null source always gives a non-null result. The list stays empty unless the
            // source is a v1.2 Extensions, so extensions from another version are dropped.
            Models.Extensions v1_2Extensions = new Models.Extensions();
            Models.Extensions sourceExt = sourceExtensions as Models.Extensions;
            
            if (sourceExt != null && sourceExt.ExtensionList != null)
            {
                // Extensions are compatible between versions, just copy them
                v1_2Extensions.ExtensionList = new System.Collections.Generic.List<Models.Extension>(
                    sourceExt.ExtensionList);
            }

            return v1_2Extensions;
        }

        /// <summary>
        /// Creates a v1.2 schedule element model.
        /// </summary>
        protected override IScheduleElement CreateScheduleElement()
        {
            return new Models.ScheduleElement();
        }
    }
}
