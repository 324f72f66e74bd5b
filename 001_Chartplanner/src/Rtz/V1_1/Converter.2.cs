/*
 * Supplies the V1_1 model types to the version-neutral conversion base. Each factory override
 * returns a concrete V1_1 object behind a common interface, so the base can build or copy a route
 * without knowing which version it targets. The constructor tells the base which version this
 * converter produces.
 */
using Chartplanner.Rtz.Common;
using Chartplanner.Rtz.Common.Models;
using Chartplanner.Rtz.V1_1.Models;
using System.Collections.Generic;

namespace Chartplanner.Rtz.V1_1
{
    public class Converter : RtzConverter
    {
        public Converter() : base(RtzVersion.V1_1) { }

        protected override IRtzRoute CreateRoute(string routeName) => new Route(routeName);

        /// <summary>
        /// The id is cast to uint. In the default unchecked context a negative id wraps, so -1
        /// becomes 4294967295.
        /// </summary>
        protected override IWaypoint CreateWaypoint(int id, decimal latitude, decimal longitude) => new Waypoint((uint)id, new Position(latitude, longitude));

        protected override ILeg CreateLeg(GeometryType geometryType) => new Leg() { GeometryType = geometryType };
        protected override IRouteInfo CreateRouteInfo() => new RouteInfo();
        protected override IWaypoints CreateWaypoints() => new Waypoints();
        protected override ISchedules CreateSchedules() => new Schedules();
        protected override IDefaultWaypoint CreateDefaultWaypoint() => new DefaultWaypoint();
        protected override ISchedule CreateSchedule(uint id, string name) => new Schedule(id, name);
        protected override IManual CreateManual() => new Manual();
        protected override ICalculated CreateCalculated() => new Calculated();

        protected override IExtensions CopyExtensions(IExtensions sourceExtensions)
        {
            if (sourceExtensions == null)
                return null;
            var result = new Extensions();
            // Only V1_1 extensions are copied. A source of any other type yields an empty
            // Extensions rather than null.
            if (sourceExtensions is Extensions extensions)
            {
                if (extensions.ExtensionList != null)
                    result.ExtensionList = new List<Extension>(extensions.ExtensionList);
            }
            return result;
        }

        protected override IScheduleElement CreateScheduleElement() => new ScheduleElement();
    }
}
