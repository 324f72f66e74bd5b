using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using Chartplanner.License;
using Chartplanner.Manager.DatabaseManager;
using Chartplanner.Manager.DofManager;
using Chartplanner.Manager.PermitFileManager;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.TextFileManager;
using Chartplanner.Model;
using Chartplanner.Storage;
using HarmonyLib;
using Microsoft.Win32;
using Xunit;

// The licence, the main models listening to it and the Harmony patches are process-wide: test
// classes that switch the licence (or revert it) must not run beside one another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Chartplanner.Tests
{
    /// <summary>
    /// Files the program opens and writes, over a catalogue of a few publications in the test's
    /// own database: DOF and ENC order lists opened through ImportFile as File > Open does; permit,
    /// text and ChartCo files through the readers their processors call (the processors then sort
    /// the WPF grid or show a WPF report).
    /// </summary>
    [Collection("Database")]
    [Trait("Category", "Database")]
    public class FileJobsTests : DatabaseTestBase, IDisposable
    {
        private static readonly List<IDisposable> Models = new List<IDisposable>();
        private readonly IMainModel _model;

        static FileJobsTests() => Patch();

        // Test plumbing for Mono, no WPF application: under the test runner there is no entry
        // assembly (Mono does not let a test set it), so the window title takes the program's
        // version; and there is no Application whose theme gives the publication layers' brushes.
        private static void Patch()
        {
            var harmony = new Harmony("Chartplanner.Tests.FileJobsTests");
            harmony.Patch(typeof(IO).Assembly.GetType("Chartplanner.ApplicationVersion").GetMethod("GetVersion"),
                prefix: new HarmonyMethod(typeof(FileJobsTests), nameof(ProgramVersion)));
            harmony.Patch(typeof(Resources.Themes.AppThemeResourceManager).GetMethod(nameof(Resources.Themes.AppThemeResourceManager.GetThemeBrushResource)),
                prefix: new HarmonyMethod(typeof(FileJobsTests), nameof(NoTheme)));
        }

        private static bool ProgramVersion(ref string __result)
        {
            __result = typeof(IO).Assembly.GetName().Version.ToString(3);
            return Assembly.GetEntryAssembly() != null;
        }

        private static bool NoTheme() => false;

        public FileJobsTests()
        {
            try
            {
                Prepare();
                _model = NewModel();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        private static void Prepare()
        {
            DatabaseMigrator.Migrate();
            // Every DOF carries the installed programs, read from the Windows uninstall key.
            Registry.LocalMachine.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall").Dispose();
            AddPublication("ENC", "GB50123A");
            AddPublication("ARCS", "GB2182A");
            AddPublication("eNP", "NP100");
            AddPublication("PAPER", "2182");
            // An ARCS permit line's series runs to the "+", its characters 8-11 are the expiry month.
            AddPublication("ARCS", "000772502903");
            // A MISC part's layer code is none of MISC's layers: the catalogue is built without
            // coverage for that part.
            DatabaseConnectionManager.Entities.Publication.Add(new DbModel.Publication { Type = "MISC", PublicationName = "MISC1", Edition = "1", Description = "MISC1",
                Part = { new DbModel.Part { PartName = "A", Edition = "1", Description = "Inset", Layer = "1", Coverage = new byte[] { 1 } } } });
            DatabaseConnectionManager.Entities.SaveChanges();
        }

        private static void AddPublication(string type, string name)
        {
            DatabaseConnectionManager.Entities.Publication.Add(new DbModel.Publication { Type = type, PublicationName = name, Edition = "1", Description = name });
            DatabaseConnectionManager.Entities.SaveChanges();
        }

        private static IMainModel NewModel()
        {
            new DataManagerFactory().DataManager.ClearCache();
            var model = new MainModel();
            Models.Add(model);
            return model;
        }

        // The models stop listening to the licence (its changes would reach for the WPF application).
        public new void Dispose()
        {
            Models.ForEach(m => m.Dispose());
            Models.Clear();
            base.Dispose();
        }

        private static string Write(string name, string content)
        {
            var file = Path.Combine(IO.StorageRootPath, name);
            File.WriteAllText(file, content);
            return file;
        }

        // The map, as the file processors see it: they suspend its route handling while they read.
        private class Map : ChartplannerMapping.IMappingControl
        {
            public HashSet<Publication> PublicationHitList { get; } = new HashSet<Publication>();
            public bool RouteChangesAreSuspended { get; set; }
            public void InvokeUnLoadKml(Uri uri) { }
            public void RemoveAttention() { }
            public void InvokeSelectFromRoute() { }
            public void AddAttention(Publication publication) { }
            public void InvokeLoadKml(Uri uri) { }
        }

        // File > Open, a drop or a start argument: ImportFile picks the file's processor.
        private static void Open(string file, IMainModel model) => new ImportFile(model, new Map(), null).StartProcessingFile(file);

        private string[] Selection(IMainModel model) => model.WorkingSet.Select(p => p.Type.Name + p.Name).OrderBy(n => n).ToArray();

        // Edit > Undo after adding a selection restores what was there before: a chart already in
        // the working set stays, still selected, and only the newly added one goes.
        [Fact]
        public void UndoOfAnAddedSelectionKeepsWhatWasThereBefore()
        {
            var enc = _model.GetPublicationByTypeAndName("ENCGB50123A");
            _model.AddSelection(new[] { enc });
            _model.AddSelection(new[] { enc, _model.GetPublicationByTypeAndName("ARCSGB2182A") });

            _model.Undo();

            Assert.Equal(new[] { "ENCGB50123A" }, Selection(_model));
            Assert.True(enc.IsSelected);
        }

        [Fact]
        public void SavedDofIsReadBackWithItsSelectionSettingsAndRoute()
        {
            _model.AddSelection(new[] { _model.GetPublicationByTypeAndName("ENCGB50123A"), _model.GetPublicationByTypeAndName("ARCSGB2182A") });
            UserSettingsManager.SaveSetting(u => u.CCMail = "bridge@ship.test");
            var waypoints = new IWaypoint[] { new Waypoint(new Point(3.5, 51.25), LegType.RhumbLine, 12), new Waypoint(new Point(-5.125, 49.5), LegType.GreatCircle, 12) };
            var dof = Path.Combine(IO.StorageRootPath, "voyage.dof");

            new WriteDofFileFactory().WriteDofFile.Write(dof, DofType.Save, "REF-1", "6", "1", _model.WorkingSet.ToList(), waypoints);

            UserSettingsManager.SaveSetting(u => u.CCMail = "");
            var read = NewModel();
            Open(dof, read);

            Assert.Equal(new[] { "ARCSGB2182A", "ENCGB50123A" }, Selection(read));
            Assert.Equal("REF-1", VesselSettingsManager.GetSetting(v => v.OrderReference));
            Assert.Equal(6, VesselSettingsManager.GetSetting(v => v.EncOrderPeriod));
            Assert.Equal("bridge@ship.test", UserSettingsManager.GetSetting(u => u.CCMail));
            Assert.Equal(new[] { new Point(3.5, 51.25), new Point(-5.125, 49.5) }, read.Route.Waypoints.Select(w => w.Position).ToArray());
            Assert.Equal(new[] { LegType.RhumbLine, LegType.GreatCircle }, read.Route.Waypoints.Select(w => w.LegType).ToArray());
        }

        // A DOF from another ship switches the running licence to that ship's; the program itself
        // stays unlicensed. (The reading model here does not listen to the licence: its handler
        // resets the WPF application.)
        [Fact]
        public void DofOfAnotherShipSwitchesTheRunningLicenceOnly()
        {
            var dof = Write("other.dof", "<?xml version=\"1.0\"?><order><vesselname>Other Ship</vesselname><licencenumber>9000001</licencenumber>" +
                "<licencenumbertype>IMO</licencenumbertype><orderlines /></order>");
            ((IDisposable)_model).Dispose();
            try
            {
                Open(dof, _model);

                Assert.True(LicenseFactory.Manager.IsImpersonationActive);
                Assert.Equal("Other Ship", LicenseFactory.Manager.CurrentLicense.ShipName);
                Assert.Equal(9000001, LicenseFactory.Manager.CurrentLicense.ShipId);
                Assert.False(LicenseFactory.Manager.IsLicensed);
            }
            finally
            {
                LicenseFactory.Manager.RevertToUnlicensed();
            }
        }

        [Fact]
        public void EncOrderListIsAddedWithItsPeriod()
        {
            Open(Write("cells.ord", "GB50123A, 9\r\n\r\n"), _model);

            Assert.Equal(new[] { "ENCGB50123A" }, Selection(_model));
            Assert.Equal(9, VesselSettingsManager.GetSetting(v => v.EncOrderPeriod));
        }

        // The catalog-update request (JSON): a licence number of up to six digits is a ship id,
        // a longer one an IMO number.
        [Theory]
        [InlineData("471100", "SCHEEPSID")]
        [InlineData("9000001", "IMO")]
        public void CatalogUpdateRequestNamesTheLicenceNumberType(string licence, string type)
        {
            var file = Path.Combine(IO.StorageRootPath, "update.dof");

            DofFileWriter.WriteUpdateCatalogDof(file, licence);

            using (var stream = File.OpenRead(file))
            {
                var dof = (Dof3)new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(Dof3)).ReadObject(stream);
                Assert.Equal("UpdateCatalog", dof.Type);
                Assert.Equal(licence, dof.LicenceNumber);
                Assert.Equal(type, dof.LicenceNumberType);
            }
        }

        // .pmt, permit.txt (ENC), .ncp (ARCS) and the e-NP permit .xml each add their permits.
        [Theory]
        [InlineData("cells.pmt", ":DATE 20261201\r\n:VERSION 2\r\n:ENC\r\nGB50123A20300131ABCDEF0123456789\r\n", "ENCGB50123A", 2030, 1, 31)]
        [InlineData("PERMIT.TXT", ":DATE 20261201\r\n:VERSION 2\r\n:ENC\r\nGB50123A20300131ABCDEF0123456789\r\n", "ENCGB50123A", 2030, 1, 31)]
        [InlineData("arcs.ncp", "000772502903+4FD1-905B\r\n", "ARCS000772502903", 2029, 3, 31)]
        [InlineData("enp.xml", "<UKHOeNPPermitFile><Systems><Permits><PublicationID>NP100</PublicationID><ExpiryDate>2030-03-31</ExpiryDate></Permits></Systems></UKHOeNPPermitFile>", "ENPNP100", 2030, 3, 31)]
        public void PermitFileAddsItsPermits(string name, string content, string publication, int year, int month, int day)
        {
            new PermitFile().Read(Write(name, content), _model);

            var permit = _model.Permits.Single();
            Assert.Equal(publication, permit.Publication.Type.Name.ToUpper() + permit.Publication.Name);
            Assert.Equal(new DateTime(year, month, day), permit.ExpireDate);
        }

        [Fact]
        public void ChartNumberListIsImportedAndUnknownNumbersReported()
        {
            var report = ImportText.Import("2182\r\nGB50123A\r\n9999\r\n", _model);

            Assert.Equal(new[] { "ENCGB50123A", "PAPER2182" }, Selection(_model));
            Assert.Contains("9999", report);
        }

        // File > Export list writes the selection with its descriptions; the list reads back as the
        // same selection.
        [Fact]
        public void ExportedChartListIsImportedBackAsTheSameSelection()
        {
            var publications = new[] { _model.GetPublicationByTypeAndName("PAPER2182"), _model.GetPublicationByTypeAndName("ENCGB50123A") }.ToList();
            var list = Path.Combine(IO.StorageRootPath, "list.txt");

            WriteTextFile.Write(list, publications, _model.Route.Legs, true);

            Assert.Equal("2 items imported", ImportText.Import(File.ReadAllText(list), _model));
            Assert.Equal(new[] { "ENCGB50123A", "PAPER2182" }, Selection(_model));
        }

        [Fact]
        public void ChartCoOrderIsImportedAsTheSelection()
        {
            var xml = Write("order.xml", "<Order xmlns=\"http://www.chartco.com/passagemanager\"><Items>" +
                "<Item PartType=\"AVCS\" PartNumber=\"GB50123A\" Period=\"3\" /><Item PartType=\"ARCS\" PartNumber=\"GB2182A\" /></Items></Order>");

            ChartCoFile.Open(xml, _model);

            Assert.Equal(new[] { "ARCSGB2182A", "ENCGB50123A" }, Selection(_model));
            Assert.Equal(3, VesselSettingsManager.GetSetting(v => v.EncOrderPeriod));
        }
    }
}

namespace Chartplanner.Tests
{
    using Chartplanner.Manager.FileManager.FileProcessors;

    /// <summary>
    /// Which processor an opened file goes to: the name checks come before the extension.
    /// </summary>
    public class FileProcessorChoiceTests
    {
        [Theory]
        [InlineData("C:\\Orders\\PERMIT.TXT", "PmtFileProcessor")]
        [InlineData("C:\\Orders\\charts.txt", "TxtFileProcessor")]
        [InlineData("C:\\Ntm\\weekly.ntm.01", "NtmFileProcessor")]
        [InlineData("C:\\Orders\\voyage.DOF_", "DofFileProcessor")]
        [InlineData("C:\\Routes\\route.bod", "ImportRoute")]
        [InlineData("C:\\Orders\\notes.doc", null)]
        public void FileGoesToTheProcessorOfItsKind(string path, string processor)
        {
            // By name: most processors hold a WPF grid, which the test runner cannot load while it
            // lists the cases.
            Assert.Equal(processor, Choose(path)?.GetType().Name);
        }

        private static IFileProcessor Choose(string path) => new FileProcessorFactory(null, null, null).GetFileProcessor(path);
    }
}
