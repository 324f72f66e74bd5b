/*
 * Exercises the NtM code against disk and database. NtmFolderTests lays week files in a private
 * data folder and reads them back through NtmFactory's functions. NtmCorrectionTests seeds an
 * outfit with corrections and marks them corrected. NtmImportTests builds 7z .ntm packages with
 * the external 7z tool and imports them. All three classes share the "Database" collection, so
 * xUnit runs them one after another, never in parallel, as they share the static storage root and
 * DatabaseConnectionManager.Entities.
 */
using System;
using System.IO;
using System.Linq;
using Chartplanner.DbModel;
using Chartplanner.Manager.DatabaseManager;
using Chartplanner.NTM;
using Chartplanner.NTM.Controllers;
using Chartplanner.NTM.Repository;
using Chartplanner.Storage;
using Chartplanner.Storage.Locations;
using Dalmefen.Shared.Net.DateTimeHelpers;
using Xunit;

namespace Chartplanner.Tests
{
    /// <summary>
    /// The NtM week folders as the importer lays them out (NTM\yyyyww with the section PDFs, the
    /// other providers' PDFs in its "extra" folder) and the T&amp;P list date, in a data folder of
    /// the test's own.
    /// </summary>
    [Collection("Database")]
    public class NtmFolderTests : IDisposable
    {
        /// <summary>
        /// The helpers below write to folder "202105", the yyyyww form of this week, so the two
        /// must change together.
        /// </summary>
        private static readonly YearWeek Week = new YearWeek(2021, 5);

        public NtmFolderTests()
        {
            // Each test gets a fresh data folder, and Dispose removes it, so files never carry
            // from one test to another.
            IO.OverrideStorageRootForTest();
        }

        public void Dispose()
        {
            IO.CleanupStorageRootForTest();
        }

        /// <summary>
        /// Creates the week folder, and any subfolder in the name such as "extra", writes a
        /// one-character file and returns its full path so it can be compared with what the lookups
        /// return.
        /// </summary>
        private static string WeekFile(string name)
        {
            var file = Path.Combine(NtmLocations.FullNtmFolderPath, "202105", name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "x");
            return file;
        }

        [Fact]
        public void SectionsAndProvidersOfAWeekAreItsPdfFiles()
        {
            // weekly.xml is written to show that only the .pdf files of the week folder are listed
            // as sections.
            var section = WeekFile("Section_II.pdf");
            WeekFile("Section_IA.pdf");
            WeekFile("weekly.xml");
            var other = WeekFile(Path.Combine("extra", "NGA.pdf"));
            var functions = new NtmFactory().Functions;

            var sections = functions.GetNtmFiles.GetAvailableNtmSections(Week);

            // Keys are file names without ".pdf", and Section_IA comes first although it was
            // written second. The value turns the underscore into a space.
            Assert.Equal(new[] { "Section_IA", "Section_II" }, sections.Keys.ToArray());
            Assert.Equal("Section II", sections["Section_II"]);
            Assert.Equal(section, functions.GetNtmFiles.GetNtmSectionWeeklyPdf("Section_II", Week));
            // Providers come only from the "extra" subfolder: NGA.pdf there is one, while the
            // Section PDFs in the week folder are not.
            Assert.Equal(new[] { "NGA" }, functions.GetNtmProviders.Get(Week).Keys.ToArray());
            Assert.Equal(other, functions.GetNtmFiles.GetNtmOtherWeeklyPdf("NGA", Week));
        }

        [Fact]
        public void AWeekWithoutFilesHasNoSectionsAndNoPdf()
        {
            var functions = new NtmFactory().Functions;

            // A week folder that does not exist gives empty dictionaries and a null path, not an
            // exception.
            Assert.Empty(functions.GetNtmFiles.GetAvailableNtmSections(Week));
            Assert.Empty(functions.GetNtmProviders.Get(Week));
            Assert.Null(functions.GetNtmFiles.GetNtmSectionWeeklyPdf("Section_II", Week));
        }

        // Print of notes: the week's note files merged into one document for the notes stylesheet;
        // a note whose file is not there is left out.
        [Fact]
        public void NotesAreMergedIntoOneDocumentForTheirStylesheet()
        {
            File.WriteAllText(WeekFile("note1.xml"), "<note magentaNote=\"yes\">Caution</note>");
            // Note Urls are relative to the NTM folder and include the week folder. The second
            // note's file is never written.
            var notes = new[]
            {
                new NtmCorrectionGraphic { Type = "note", Url = Path.Combine("202105", "note1.xml") },
                new NtmCorrectionGraphic { Type = "note", Url = Path.Combine("202105", "gone.xml") }
            };
            var merged = Path.Combine(NtmLocations.FullNtmFolderPath, "MergedNotes.xml");

            Chartplanner.Utils.MergeDocumentsController.MergeNotes(notes, merged);

            var document = System.Xml.Linq.XDocument.Load(merged);
            // Exactly one processing instruction names the cautionary note stylesheet. gone.xml
            // adds no note element, so Single finds the one from note1.xml.
            Assert.Contains("stylesheets/cautionary_note.xsl", document.Nodes().OfType<System.Xml.Linq.XProcessingInstruction>().Single().Data);
            Assert.Equal("Caution", document.Root.Elements("note").Single().Value);
        }

        [Fact]
        public void TandPListDateIsReadFromItsRootAndOnlyInItsOwnForm()
        {
            // The date comes from the root's this_date attribute in day, month-name and year form.
            // An ISO date in the same attribute throws FormatException rather than being accepted.
            File.WriteAllText(NtmLocations.TandPInforceFile, "<tenp this_date=\"3 March 2021\" />");
            Assert.Equal(new DateTime(2021, 3, 3), new TandPInforceListDate().Get());

            File.WriteAllText(NtmLocations.TandPInforceFile, "<tenp this_date=\"2021-03-03\" />");
            Assert.Throws<FormatException>(() => new TandPInforceListDate().Get());
        }
    }

    /// <summary>
    /// The weekly corrections of an outfit and marking them corrected, on the shipped seed
    /// database.
    /// </summary>
    [Collection("Database")]
    [Trait("Category", "Database")]
    public class NtmCorrectionTests : DatabaseTestBase
    {
        /// <summary>
        /// Four corrections on one paper chart: in week 14, notices 100 and 101(T) are in force and
        /// 90 is not, and 80 is in force in week 13. The outfit is saved so later queries find it
        /// in the database.
        /// </summary>
        private static NtmOutfit OutfitWithCorrections()
        {
            var chart = new Publication { PublicationName = "1234", Type = "PAPER" };
            chart.NtmCorrection.Add(new NtmCorrection { Notice = "100", Year = 2021, Week = 14, Inforce = true, NtmCorrectionType = 1 });
            chart.NtmCorrection.Add(new NtmCorrection { Notice = "101(T)", Year = 2021, Week = 14, Inforce = true, NtmCorrectionType = 3 });
            chart.NtmCorrection.Add(new NtmCorrection { Notice = "90", Year = 2021, Week = 14, Inforce = false, NtmCorrectionType = 1 });
            chart.NtmCorrection.Add(new NtmCorrection { Notice = "80", Year = 2021, Week = 13, Inforce = true, NtmCorrectionType = 1 });
            var outfit = new NtmOutfit { Name = "Bridge", IsActive = true };
            outfit.Publication.Add(chart);
            DatabaseConnectionManager.Entities.NtmOutfit.Add(outfit);
            DatabaseConnectionManager.Entities.SaveChanges();
            return outfit;
        }

        [Fact]
        public void WeeklyCorrectionsOfAnOutfitAreMarkedCorrectedOneByOne()
        {
            var outfit = OutfitWithCorrections();

            // Only in-force corrections of the asked week come back, so 90 and 80 are left out.
            // Their order is not asserted, hence the sort.
            var week = new GetNtmOutfitWeeklyCorrections().Get(outfit, 14, 2021);
            Assert.Equal(new[] { "100", "101(T)" }, week.Select(c => c.Notice).OrderBy(n => n).ToArray());
            // Outstanding counts in-force, uncorrected corrections of that week only: 2 here, and
            // 1 once notice 100 is marked.
            Assert.Equal(2, new GetNumberOfOutstandingCorrections().Get(outfit, 14, 2021));

            new SetNtmCorrectionAsCorrected().Set(week.First(c => c.Notice == "100"), true);

            Assert.Equal(1, new GetNumberOfOutstandingCorrections().Get(outfit, 14, 2021));
            // The raw SQL checks that the flag reached the table, not just the tracked entity.
            Assert.Equal(1L, Scalar("select count(*) from NtmCorrection where Corrected = @p0", 1));
        }

        [Fact]
        public void CorrectedUntilAWeekMarksThatWeekAndTheOnesBefore()
        {
            var outfit = OutfitWithCorrections();

            // Only correction 80 lies in week 13, so one row is flagged, and the week 14 count
            // stays 2.
            new SetNtmCorrectionsAsCorrectedUntilWeek().Set(outfit, 2021, 13);

            Assert.Equal(1L, Scalar("select count(*) from NtmCorrection where Corrected = @p0 and Week = @p1", 1, 13));
            Assert.Equal(2, new GetNumberOfOutstandingCorrections().Get(outfit, 14, 2021));
            // Week 54 is past any year's last week and is refused with
            // ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => new SetNtmCorrectionsAsCorrectedUntilWeek().Set(outfit, 2021, 54));
        }
    }
}

namespace Chartplanner.Tests
{
    using System.Diagnostics;
    using System.Runtime.Serialization.Json;
    using Chartplanner.Helper.Net.Md5;
    using Chartplanner.Manager.CatalogManager.DomainEntities;
    using Chartplanner.ChartplannerUpdateService;
    using Chartplanner.Manager.DofManager;
    using Chartplanner.Manager.SystemInformationHelpers;
    using Chartplanner.Manager.TestManager;
    using Chartplanner.Services.NtmUpdateService;

    /// <summary>
    /// Importing an .ntm package (a 7z archive: a catalog update, the NTM week folders, the T&amp;P
    /// list and a licence file) and the outfit sync's DOF file.
    /// </summary>
    [Collection("Database")]
    [Trait("Category", "Database")]
    public class NtmImportTests : DatabaseTestBase
    {
        public NtmImportTests()
        {
            DatabaseMigrator.Migrate();
        }

        private static void Write(string folder, string name, string content)
        {
            var file = Path.Combine(folder, name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, content);
        }

        // 7z (or Debian's 7zz) from the PATH packs the folder's content.
        private static string SevenZip(string folder, string archive)
        {
            // Searches each PATH folder for 7z, then 7zz, in folder order. First throws when
            // neither exists anywhere, which fails the test.
            var command = Environment.GetEnvironmentVariable("PATH").Split(Path.PathSeparator)
                .SelectMany(dir => new[] { Path.Combine(dir, "7z"), Path.Combine(dir, "7zz") }).First(File.Exists);
            // With the packed folder as the working directory and * as the file list, entries are
            // stored by their relative paths. Standard output is read to the end before
            // WaitForExit, so a full pipe cannot stall the tool.
            using (var sevenZip = Process.Start(new ProcessStartInfo(command, $"a -t7z \"{archive}\" *") { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true }))
            {
                sevenZip.StandardOutput.ReadToEnd();
                sevenZip.WaitForExit();
            }
            return archive;
        }

        /// <summary>
        /// Builds update.ntm holding catalog.cpupdate (version6/AVCS/dbupdate and its .md5),
        /// NTM/202114/weekly.xml, NTM/tenp.xml and, when given, ship.cplf. The build folder is
        /// cleared first so a second call in one test starts clean.
        /// </summary>
        private static string Package(string tandPDate, string licence = null)
        {
            var build = Path.Combine(IO.StorageRootPath, "build");
            if (Directory.Exists(build))
                Directory.Delete(build, true);
            var dbupdate = Path.Combine(build, "catalog", "version6", "AVCS", "dbupdate");
            Directory.CreateDirectory(Path.GetDirectoryName(dbupdate));
            // The full AVCS catalog has one paper chart 2182 and one in-force NtM 1234 for week 14
            // of 2021, all audited on this UTC date.
            var date = new DateTime(2021, 4, 1, 0, 0, 0, DateTimeKind.Utc);
            using (var stream = File.Create(dbupdate))
                new DataContractJsonSerializer(typeof(ChartplannerUpdates)).WriteObject(stream, new ChartplannerUpdates
                {
                    FromDate = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc), TillDate = date, EncType = "AVCS", FullCatalog = true,
                    Publications = new[] { new Manager.CatalogManager.DomainEntities.Publication { Number = "2182", Type = "PAPER", Edition = "3", AuditDate = date, PublicationReplacedBy = new string[0] } },
                    Ntms = new[] { new Ntm { Number = "1234", Week = 14, Year = 2021, Inforce = true, Type = "ChartUpdate", Publication = "2182", AuditDate = date, NtmGraphics = new NtmGraphic[0] } },
                    ContextualLayers = new ContextualLayer[0],
                    WmsLayers = new WmsLayer[0]
                });
            // The checksum file sits beside dbupdate and holds the hash string Md5.Create returns
            // for it.
            File.WriteAllText(dbupdate + ".md5", Md5.Create(dbupdate));

            var package = Directory.CreateDirectory(Path.Combine(build, "package")).FullName;
            SevenZip(Path.Combine(build, "catalog"), Path.Combine(package, "catalog.cpupdate"));
            Write(package, "NTM/202114/weekly.xml", "<weekly />");
            Write(package, "NTM/tenp.xml", $"<tenp this_date=\"{tandPDate}\" />");
            if (licence != null)
                Write(package, "ship.cplf", licence);
            // The outer archive goes into build, outside the package folder it packs, so it cannot
            // include itself.
            return SevenZip(package, Path.Combine(build, "update.ntm"));
        }

        [Fact]
        public void PackageBringsItsWeekTandPListAndCatalog()
        {
            new NtmImportUpdateManager().Import(Package("3 March 2021"));

            Assert.Equal(new DateTime(2021, 3, 3), new TandPInforceListDate().Get());
            DatabaseConnectionManager.ResetEntities();
            // 202114 is the week folder the package carried, read after ResetEntities.
            Assert.Equal(202114, new NtmFactory().Repository.AvailableNtmWeeks.GetLastAvailableNtmYearWeekFromDiskInSync());
        }

        [Fact]
        public void OlderTandPListDoesNotReplaceTheOneInPlace()
        {
            new NtmImportUpdateManager().Import(Package("3 March 2021"));
            // The second package's T&P list is dated two days earlier, so the 3 March list stays
            // in place.
            new NtmImportUpdateManager().Import(Package("1 March 2021"));

            Assert.Equal(new DateTime(2021, 3, 3), new TandPInforceListDate().Get());
        }

        // The licence is taken first: one that does not verify stops the import.
        [Fact]
        public void PackageWithALicenceThatDoesNotVerifyIsNotImported()
        {
            // This licence has a signature but no properties, so it fails. Neither the week folder
            // nor the T&P list is laid down.
            Assert.ThrowsAny<Exception>(() => new NtmImportUpdateManager().Import(Package("3 March 2021", licence: "{\"Signature\":\"c2lnbmF0dXJl\"}")));

            Assert.False(File.Exists(Path.Combine(NtmLocations.FullNtmFolderPath, "202114", "weekly.xml")));
            Assert.False(File.Exists(NtmLocations.TandPInforceFile));
        }

        // The start imports the shipped Stylesheets.ntm while the stylesheet folder lacks the notes
        // stylesheet with the magenta-note rule (BuildDefaultStorageDirectory.CopyDefaultFiles).
        [Fact]
        public void ShippedStylesheetsBringTheNotesStylesheetWithTheMagentaRule()
        {
            // Imports the Stylesheets.ntm shipped beside the test binaries through the silent
            // import manager.
            new NtmUpdateServiceFactory().NtmImportUpdateManagerSilent.Import(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Stylesheets.ntm"));

            // The rule's quotes are stored as &apos; entities in the XSL text, so the search
            // string uses them.
            Assert.Contains("@magentaNote = &apos;yes&apos;", IO.FileRead(NtmLocations.StylesheetFolder + "\\cautionary_note.xsl"));
        }

        // Windows' list of installed programs, which the DOF names, is not in Mono's registry.
        private class ThisMachine : IGetSystemInformation
        {
            /// <summary>
            /// Gives this machine's name and no applications, so the DOF can be written without
            /// Windows' program list.
            /// </summary>
            public SystemInformation Get() => new SystemInformation { ComputerName = Environment.MachineName, Applications = new Application[0] };
        }

        [Fact]
        public void OutfitSyncDofIsReadBackAsTheOutfits()
        {
            // Registered with BaseFactory so the DOF writer uses this stub. The null registration
            // at the end removes it.
            Helper.Utils.BaseFactory.RegisterInstance<IGetSystemInformation>(new ThisMachine(), true);
            var outfit = new NtmOutfit { Name = "Bridge", IsActive = true };
            outfit.Publication.Add(new DbModel.Publication { PublicationName = "2182", Type = "PAPER" });
            DatabaseConnectionManager.Entities.NtmOutfit.Add(outfit);
            DatabaseConnectionManager.Entities.SaveChanges();
            var dof = Path.Combine(IO.StorageRootPath, "sync.dof");

            // Writes an NtmSync DOF for week 14 of 2021 into the test data folder. ReadNtmOutfit
            // then parses that same file back.
            new NtmUpdateServiceFactory().WriteNtmDofFile.Write(new WriteNtmDofFileRequest { DofType = DofType.NtmSync, FileName = dof, Week = 14, Year = 2021 });

            var read = ReadDofFile.ReadNtmOutfit(dof).Single();
            Assert.Equal("Bridge", read.Name);
            Assert.True(read.IsActive);
            Assert.Equal("2182", read.Publication.Single().PublicationName);
            Helper.Utils.BaseFactory.RegisterInstance<IGetSystemInformation>(null, true);
        }
    }
}
