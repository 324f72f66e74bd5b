using System;
using System.IO;
using System.Linq;
using Chartplanner.License;
using Chartplanner.Manager.RouteImportExport;
using Chartplanner.Model;
using Chartplanner.Rtz;
using Chartplanner.Rtz.Common.Exceptions;
using Chartplanner.Storage;
using Xunit;

namespace Chartplanner.Tests
{
    // RTZ route files as the program reads and writes them: Routes.Import (File > Open, drag-drop,
    // the route menu) and RtzManager. Conversion reads the vessel settings of the running licence:
    // the tests run unlicensed, as the program starts without a licence file.
    public class RtzTests : IDisposable
    {
        public RtzTests()
        {
            IO.OverrideStorageRootForTest();
            LicenseFactory.Manager.RevertToUnlicensed();
        }

        public void Dispose()
        {
            IO.CleanupStorageRootForTest();
        }

        private static string RtzFile(string version, uint secondId, string extensions = "")
        {
            return $@"<?xml version=""1.0"" encoding=""utf-8""?>
<route xmlns=""http://www.cirm.org/RTZ/{version.Replace('.', '/')}"" version=""{version}"">
  <routeInfo routeName=""Test"" />
  <waypoints>
    <waypoint id=""1"" revision=""0"" name=""Start"" radius=""0.5"">
      <position lat=""53.1"" lon=""4.2"" />
    </waypoint>
    <waypoint id=""{secondId}"" revision=""0"" name=""End"">
      <position lat=""53.5"" lon=""4.8"" />
      <leg geometryType=""Orthodrome"" speedMax=""11.5"" />{extensions}
    </waypoint>
  </waypoints>
</route>";
        }

        private static string WriteTemp(string content, string extension)
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
            File.WriteAllText(file, content);
            return file;
        }

        [Theory]
        [InlineData("1.0")]
        [InlineData("1.1")]
        [InlineData("1.2")]
        public void EachVersionImportsIntoARoute(string version)
        {
            var route = Routes.Import(WriteTemp(RtzFile(version, 2), ".rtz"));

            Assert.Equal(version, route.ImportedRtzRoute.Version);
            Assert.Equal(2, route.Waypoints.Count);
            Assert.Equal("End", route.Waypoints[1].Name);
            Assert.Equal(53.5, route.Waypoints[1].Position.Y, 6);
            Assert.Equal(4.8, route.Waypoints[1].Position.X, 6);
            // The leg element sits on the waypoint the leg leads to.
            Assert.Equal(LegType.GreatCircle, route.Waypoints[0].LegType);
            Assert.Equal(11.5, route.Waypoints[0].Speed, 6);
        }

        // The validity period is read as the UTC instant the file gives, on any machine, and a
        // schedule stay of a day and more is read and written back in the ISO 8601 form.
        [Theory]
        [InlineData("1.0")]
        [InlineData("1.1")]
        [InlineData("1.2")]
        public void ValidityPeriodAndScheduleStayReadBackAsWritten(string version)
        {
            var file = RtzFile(version, 2)
                .Replace(@"<routeInfo routeName=""Test"" />", @"<routeInfo routeName=""Test"" validityPeriodStart=""2020-03-01T12:00:00.000Z"" validityPeriodStop=""2020-03-01T13:00:00.000Z"" />")
                .Replace("</waypoints>", @"</waypoints>
  <schedules><schedule id=""1""><manual><scheduleElement waypointId=""2"" stay=""P1DT2H"" /></manual></schedule></schedules>")
                // RTZ 1.0 spells the element sheduleElement.
                .Replace("scheduleElement", version == "1.0" ? "sheduleElement" : "scheduleElement");

            var rtzRoute = Routes.Import(WriteTemp(file, ".rtz")).ImportedRtzRoute;

            Assert.Equal(new DateTime(2020, 3, 1, 12, 0, 0), rtzRoute.RouteInfo.ValidityPeriodStart);
            Assert.Equal(DateTimeKind.Utc, rtzRoute.RouteInfo.ValidityPeriodStart.Value.Kind);
            Assert.Equal(DateTimeKind.Utc, rtzRoute.RouteInfo.ValidityPeriodStop.Value.Kind);
            var element = rtzRoute.Schedules.ScheduleList.Single().Manual.ScheduleElements.Single();
            Assert.Equal(TimeSpan.FromHours(26), element.Stay);
            var written = version == "1.0" ? new Rtz.V1_0.RtzSerializer().Serialize(rtzRoute)
                : version == "1.1" ? new Rtz.V1_1.RtzSerializer().Serialize(rtzRoute)
                : new Rtz.V1_2.RtzSerializer().Serialize(rtzRoute);
            Assert.Contains(@"stay=""P1DT2H""", written);
            Assert.Contains(@"validityPeriodStart=""2020-03-01T12:00:00.000Z""", written);
        }

        // What RtzManager.ExportRoute does once the user chooses to go on with the other version:
        // the imported extensions stay with their own version and the route is written.
        [Fact]
        public void ImportedRouteExportsInAnotherVersion()
        {
            const string extension = @"
      <extensions><extension manufacturer=""Maker"" name=""note"" version=""1""><text>kept</text></extension></extensions>";
            var route = new RtzManager().ImportRoute(RtzFile("1.1", 2, extension));

            var asV12 = new Rtz.V1_2.RtzSerializer().Serialize(new Rtz.V1_2.Converter().ConvertToRtzRoute(route, "Other"));
            var asV10 = new Rtz.V1_0.RtzSerializer().Serialize(new Rtz.V1_0.Converter().ConvertToRtzRoute(route, "Other"));
            var sameVersion = new RtzManager().ExportRoute(route, "Same", RtzVersion.V1_1);

            var back = new RtzManager().ImportRoute(asV12);
            Assert.Equal("1.2", back.ImportedRtzRoute.Version);
            Assert.Equal(53.5, back.Waypoints[1].Position.Y, 6);
            Assert.Equal("1.0", new RtzManager().ImportRoute(asV10).ImportedRtzRoute.Version);
            Assert.DoesNotContain("Maker", asV12);
            Assert.Contains("manufacturer=\"Maker\"", sameVersion);
        }

        [Fact]
        public void RouteFileWithDuplicateWaypointIdsIsRejected()
        {
            var file = WriteTemp(RtzFile("1.2", 1), ".rtz");

            var error = Assert.Throws<RtzValidationException>(() => Routes.Import(file));
            Assert.Contains("Duplicate waypoint IDs found: 1", error.Message);
        }
    }
}
