/*
 * Builds the text shown in the About window. The constructor collects a version row for each
 * module that reports a version. Four read-only strings are computed afresh on every read: ENC
 * catalog and NtM data, assembly name and location, operating system and runtime, and a fixed
 * licensing notice. Each text builder catches its own exceptions and returns an error line, so a
 * failing source shows as text in its section instead of throwing from the binding.
 */
namespace Chartplanner.Windows.StartTab
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using License;
    using Manager;
    using Manager.CatalogUpdateManager.Repository;
    using Microsoft.Win32;
    using Model;
    using Modules;
    using NTM;
    using NTM.Repository;
    using WpfUtils;

    /// <summary>
    /// One row of the version list; the version becomes a string once, at construction, so a null
    /// version would throw here, which is why the caller filters those out.
    /// </summary>
    internal class AboutVersionViewModel : ObservableBase
    {
        public AboutVersionViewModel(string name, System.Version version)
        {
            Name = name;
            Version = version.ToString();
        }

        public string Name { get; set; }
        public string Version { get; set; }
    }

    internal class AboutViewModel : ObservableBase
    {
        public AboutViewModel(IMainModel mainModel)
        {
            // Modules without a version are skipped, e.g. three modules with one null version
            // yield two rows.
            Versions = ModulesManager.GetModules(mainModel).Where(m => m.Version != null)
                .Select(m => new AboutVersionViewModel(m.Name, m.Version)).ToList();
            RaisePropertyChanged("Versions");
        }

        /// <summary>
        /// Expression-bodied, so every read by a binding runs the lookup again rather than
        /// returning cached text.
        /// </summary>
        public string DatabaseInfo => GetDatabaseInfo();

        public string ChartplannerInfo => GetChartplannerInfo();

        public string SystemInfo => GetSystemInfo();

        public string SevenZipNotice => GetSevenZipNotice();

        public List<AboutVersionViewModel> Versions { get; }

        private string GetDatabaseInfo()
        {
            string databaseInfo;
            // Starts empty so that, with the NtM module disabled, the result is the catalog lines
            // followed by a trailing newline.
            var ntmInfo = "";
            try
            {
                var encCatalogTypeFactory = new EncCatalogTypeFactory();
                var encCatalogType = encCatalogTypeFactory.EncCatalogType;
                databaseInfo = encCatalogType.IsSet
                    ? $"ENC catalog type {encCatalogType.DisplayName}" + System.Environment.NewLine
                    : "ENC catalog type is not defined" + System.Environment.NewLine;
                databaseInfo +=
                    $"Product database {ApplicationInformation.LastCatalogUpdate.ToString("yyyy-MM-dd")}";
            }
            catch (System.Exception)
            {
                databaseInfo = "Error retrieving db info";
            }

            // A separate try block keeps the catalog lines when only the NtM lookup fails, and the
            // reverse.
            try
            {
                if (LicenseFactory.Manager.CurrentLicense.DigitalNtmModule.IsModuleEnabled)
                {
                    IAvailableNtmWeeks availableNtmWeeks = new NtmFactory().Repository.AvailableNtmWeeks;

                    ntmInfo =
                        $"Last NtM week in database {availableNtmWeeks.GetLastAvailableNtmCorrectionYearWeekFromDb()}";
                    ntmInfo +=
                        $"{System.Environment.NewLine}Last NtM files week {availableNtmWeeks.GetLastAvailableNtmYearWeekFromDiskInSync()}";
                }
            }
            catch (System.Exception)
            {
                ntmInfo = "Error retrieving NtM info";
            }

            return databaseInfo + System.Environment.NewLine + ntmInfo;
        }

        private string GetChartplannerInfo()
        {
            string result;
            try
            {
                var assemblyName = ApplicationInformation.AssemblyName;
                var version = assemblyName.Version;
                result = $"{assemblyName.Name}, Version {version.ToString(3)}";
                result += System.Environment.NewLine;
                result += Assembly.GetExecutingAssembly().Location;
            }
            catch (System.Exception)
            {
                result = "Error retrieving software info";
            }

            return result;
        }

        private string GetSystemInfo()
        {
            var result = "";
            try
            {
                result += $"{System.Environment.OSVersion.VersionString} ({System.Environment.OSVersion})";
                result += System.Environment.NewLine;
                result += $".Net Version {System.Environment.Version}";
                result += System.Environment.NewLine;
                // If the registry key is absent, OpenSubKey returns null and this line throws; the
                // catch then replaces the whole text, discarding the operating system and runtime
                // lines already built.
                result +=
                    $"Internet Explorer {Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Internet Explorer").GetValue("Version")}";
            }
            catch (System.Exception)
            {
                result = "Error retrieving system information";
            }

            return result;
        }

        private string GetSevenZipNotice()
        {
            // Fixed text, returned through a method like the other sections.
            return
                "Chartplanner uses parts of the 7-Zip program. 7-Zip is licensed under the GNU LGPL license. The source code of 7-Zip can be found at www.7-zip.org";
        }
    }
}
