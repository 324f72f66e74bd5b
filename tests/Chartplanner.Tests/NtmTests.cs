using System;
using System.IO;
using System.Linq;
using Chartplanner.DbModel;
using Chartplanner.Manager.DatabaseManager;
using Chartplanner.NTM.Controllers;
using Chartplanner.NTM.Functions;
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
        private static readonly YearWeek Week = new YearWeek(2021, 5);

        public NtmFolderTests()
        {
            IO.OverrideStorageRootForTest();
        }

        public void Dispose()
        {
            IO.CleanupStorageRootForTest();
        }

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
            var section = WeekFile("Section_II.pdf");
            WeekFile("Section_IA.pdf");
            WeekFile("weekly.xml");
            var other = WeekFile(Path.Combine("extra", "NGA.pdf"));
            var functions = new NtmFunctions();

            var sections = functions.GetNtmFiles.GetAvailableNtmSections(Week);

            Assert.Equal(new[] { "Section_IA", "Section_II" }, sections.Keys.ToArray());
            Assert.Equal("Section II", sections["Section_II"]);
            Assert.Equal(section, functions.GetNtmFiles.GetNtmSectionWeeklyPdf("Section_II", Week));
            Assert.Equal(new[] { "NGA" }, functions.GetNtmProviders.Get(Week).Keys.ToArray());
            Assert.Equal(other, functions.GetNtmFiles.GetNtmOtherWeeklyPdf("NGA", Week));
        }

        [Fact]
        public void AWeekWithoutFilesHasNoSectionsAndNoPdf()
        {
            var functions = new NtmFunctions();

            Assert.Empty(functions.GetNtmFiles.GetAvailableNtmSections(Week));
            Assert.Empty(functions.GetNtmProviders.Get(Week));
            Assert.Null(functions.GetNtmFiles.GetNtmSectionWeeklyPdf("Section_II", Week));
        }

        [Fact]
        public void TandPListDateIsReadFromItsRootAndOnlyInItsOwnForm()
        {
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

            var week = new GetNtmOutfitWeeklyCorrections().Get(outfit, 14, 2021);
            Assert.Equal(new[] { "100", "101(T)" }, week.Select(c => c.Notice).OrderBy(n => n).ToArray());
            Assert.Equal(2, new GetNumberOfOutstandingCorrections().Get(outfit, 14, 2021));

            new SetNtmCorrectionAsCorrected().Set(week.First(c => c.Notice == "100"), true);

            Assert.Equal(1, new GetNumberOfOutstandingCorrections().Get(outfit, 14, 2021));
            Assert.Equal(1L, Scalar("select count(*) from NtmCorrection where Corrected = 1"));
        }

        [Fact]
        public void CorrectedUntilAWeekMarksThatWeekAndTheOnesBefore()
        {
            var outfit = OutfitWithCorrections();

            new SetNtmCorrectionsAsCorrectedUntilWeek().Set(outfit, 2021, 13);

            Assert.Equal(1L, Scalar("select count(*) from NtmCorrection where Corrected = 1 and Week = 13"));
            Assert.Equal(2, new GetNumberOfOutstandingCorrections().Get(outfit, 14, 2021));
            Assert.Throws<ArgumentOutOfRangeException>(() => new SetNtmCorrectionsAsCorrectedUntilWeek().Set(outfit, 2021, 54));
        }
    }
}
