using System;
using System.IO;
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
            WpfTypesForReflection.Install();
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
