/*
 * Supplies the RTZ 1.0 model objects that the shared RtzConverter base works with, passing
 * RtzVersion.V1_0 to the base and overriding one factory per model part. Each factory returns a
 * new 1.0 instance behind the common interface, and CopyExtensions builds a fresh 1.0 Extensions
 * from an existing one.
 */
using Chartplanner.Rtz.Common.Models;
using Chartplanner.Rtz.V1_0.Models;

namespace Chartplanner.Rtz.V1_0
{
	public class Converter : Common.RtzConverter
	{
		public Converter() : base(RtzVersion.V1_0)
		{
		}

		protected override IRtzRoute CreateRoute(string routeName)
		{
			return new Route(routeName);
		}

		protected override IWaypoint CreateWaypoint(int id, decimal latitude, decimal longitude)
		{
			// The int id is cast to uint without a check, so in the default unchecked context a
			// negative id wraps around; for example, -1 becomes 4294967295.
			return new Waypoint((uint)id, new Position(latitude, longitude));
		}

		protected override ILeg CreateLeg(GeometryType geometryType)
		{
			return new Leg() {GeometryType = geometryType};
		}

		protected override IRouteInfo CreateRouteInfo()
		{
			return new RouteInfo();
		}

		protected override IWaypoints CreateWaypoints()
		{
			return new Waypoints();
		}

		protected override ISchedules CreateSchedules()
		{
			return new Schedules();
		}

		protected override IDefaultWaypoint CreateDefaultWaypoint()
		{
			return new DefaultWaypoint();
		}

		protected override ISchedule CreateSchedule(uint id, string name)
		{
			return new Schedule(id, name);
		}

		protected override IManual CreateManual()
		{
			return new Manual();
		}

		protected override ICalculated CreateCalculated()
		{
			return new Calculated();
		}

		protected override IExtensions CopyExtensions(IExtensions sourceExtensions)
		{
			if (sourceExtensions == null)
				return null;

			var destExtensions = new Extensions();
			// A source of another Extensions type yields an empty container, and the AnyElements
			// array is shared by reference rather than copied.
			var ext = sourceExtensions as Extensions;
			if (ext?.AnyElements != null)
			{
				destExtensions.AnyElements = ext.AnyElements;
			}

			return destExtensions;
		}

		protected override IScheduleElement CreateScheduleElement()
		{
			return new ScheduleElement();
		}
	}
}
