/*
 * Turns the text of a license file into an in-memory license. The JSON is deserialized into the
 * exchange model, the signature is checked over a string rebuilt from the chartplanner properties,
 * and only then are the ship data, module end dates and ENC viewer licenses copied onto this
 * object. The private constructor first fills every module property with an expired placeholder,
 * so a module missing from the file reads as disabled rather than null. A second public
 * constructor builds a license from ship identity values alone, and a shared static instance
 * stands for the unlicensed state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using Chartplanner.Helper.Net.String;
using Chartplanner.License.Exceptions;
using Chartplanner.License.Model;
using Chartplanner.License.Signing;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Storage;

namespace Chartplanner.License
{
    public class CpLicense : ICpLicense
    {
        /// <summary>
        /// Holds one entry per feature in the file, in file order, including names the switch in
        /// ProcessFeatures does not map. AllModulesInfo and ExpiringModulesInfo read from it, and
        /// it stays empty for the unlicensed and identity-only licenses.
        /// </summary>
        private List<IModuleLicense> _modulesLicensed { get; } = new List<IModuleLicense>();
        public List<IEncViewerLicense> EncViewerLicenses { get; set; } = new List<IEncViewerLicense>();

        /// <summary>
        /// Runs before every public constructor and for the static unlicensed instance, so each
        /// module property holds a license ending at DateTime.MinValue until the file says
        /// otherwise.
        /// </summary>
        private CpLicense()
        {
            ResetModuleLicenses();
        }

        /// <summary>
        /// Shared single instance that LicenseManager compares by reference to detect the
        /// unlicensed state, so an equal-looking copy would not be recognised as unlicensed.
        /// </summary>
        public static readonly ICpLicense UnlicencedLicense = new CpLicense
        {
            ApiKey = string.Empty,
            Imo = null,
            LicenseDate = DateTime.MinValue,
            ShipId = 0,
            ShipName = "(unlicensed)",
            Signature = string.Empty,
        };

        /// <summary>
        /// Nothing is copied onto this object until the signature check has passed, so a rejected
        /// file throws without producing a half-filled license.
        /// </summary>
        public CpLicense(string licenseFileContents) : this()
        {
            try
            {
                using (var licenseFileBytes = licenseFileContents.ToMemoryStream())
                {
                    var cpLicenseExchanged = JsonToCpLicenseExchanged(licenseFileBytes);
                    var chartplannerProperties = cpLicenseExchanged.ChartplannerProperties;
                    VerifySignature(chartplannerProperties.ToLicenseString(), cpLicenseExchanged.Signature);

                    SetMyValues(chartplannerProperties, cpLicenseExchanged);
                }
            }
            catch (NullReferenceException e)
            {
                throw new LicenseFileContentNotAsExpectedException("Invalid contents", e);
            }
        }

        private void SetMyValues(CpLicenseDataExchanged.ChartPlannerProperties cpProps, CpLicenseDataExchanged cpLicenseExchanged)
        {
            ShipId = cpProps.ShipId;
            ShipName = cpProps.ShipName;
            LicenseDate = cpProps.TimeStamp;
            Imo = cpProps.Imo;
            ApiKey = cpProps.ApiKey;

            ProcessFeatures(cpProps.ChartplannerFeatures);

            Signature = cpLicenseExchanged.Signature;
            // When the EncViewer block is missing, voyage planning is off and EncViewerLicenses is
            // an empty list, never null.
            IsVoyagePlanningEnabled = cpProps.EncViewer?.IsEnabled ?? false;
            EncViewerLicenses = cpProps.EncViewer?.EncViewerLicenses == null 
                ? new List<IEncViewerLicense>() 
                : cpProps.EncViewer.EncViewerLicenses.Select(
                        evl => new EncViewerLicense
                        {
                            InstallationId = evl.InstallationId,
                            DongleContent = evl.DongleContent,
                            PermitName = evl.PermitName
                        })
                    .Cast<IEncViewerLicense>().ToList();
        }

        /// <summary>
        /// Builds an unsigned license from identity values only. Signature stays null, LicenseDate
        /// stays at DateTime.MinValue, and every module keeps its expired placeholder, so
        /// IsModuleEnabled is false for all of them.
        /// </summary>
        public CpLicense(int imoOrEncOnlineId, int? imoToImpersonate, string vesselNameToImpersonate, string apikeyToImpersonate) : this()
        {
            this.ShipId = imoOrEncOnlineId;
            this.Imo = imoToImpersonate;
            this.ShipName = vesselNameToImpersonate;
            this.ApiKey = apikeyToImpersonate;
        }

        private void ProcessFeatures(IEnumerable<CpLicenseDataExchanged.ChartPlannerProperties.Feature> shipDataChartplannerFeatures)
        {
            ResetModuleLicenses();

            foreach (var feature in shipDataChartplannerFeatures)
            {
                // Every feature is recorded in the list, even when the switch below does not map
                // it.
                var moduleLicense = ModuleLicense.Create(feature.FeatureSubscriptionStopDate, feature.FeatureName);
                _modulesLicensed.Add(moduleLicense);

                // Matching ignores case, so "ADP" and "Adp" both set AdpModule. If a name appears
                // twice, the later entry wins for the property, and both entries stay in the list.
                switch (feature.FeatureName.ToLower())
                {

                    case "adp": AdpModule = moduleLicense; break;
                    case "arcs": ArcsModule = moduleLicense; break;
                    case "electronic nautical charts": AvcsPrimarModule = moduleLicense; break;
                    case "d-bookshelf": DBookshelfModule = moduleLicense; break;
                    case "digital ntm": DigitalNtmModule = moduleLicense; break;
                    case "d-log": DLogModule = moduleLicense; break;
                    case "e-np": EnpModule = moduleLicense; break;
                    case "fleetmanager": FleetManagerModule = moduleLicense; break;
                    case "medic": MedicModule = moduleLicense; break;
                    case "port pro": PortProModule = moduleLicense; break;
                    default:
                        // An unknown name is only logged, so the license still loads.
                        new LoggingFactory().Controller.CpLogger.Log("ProcessFeatures Cannot handle feature " + feature.FeatureName);
                        break;
                }
            }
        }

        private void ResetModuleLicenses()
        {
            AdpModule = ModuleLicense.Create(DateTime.MinValue, "adp");
            ArcsModule = ModuleLicense.Create(DateTime.MinValue, "d-bookshelf");
            AvcsPrimarModule = ModuleLicense.Create(DateTime.MinValue, "d-bookshelf");
            DBookshelfModule = ModuleLicense.Create(DateTime.MinValue, "d-bookshelf");
            DLogModule = ModuleLicense.Create(DateTime.MinValue, "d-log");
            EnpModule = ModuleLicense.Create(DateTime.MinValue, "e-np");
            DigitalNtmModule = ModuleLicense.Create(DateTime.MinValue, "digital ntm");
            FleetManagerModule = ModuleLicense.Create(DateTime.MinValue, "fleetmanager");
            MedicModule = ModuleLicense.Create(DateTime.MinValue, "medic");
            PortProModule = ModuleLicense.Create(DateTime.MinValue, "port pro");
        }

        public string ApiKey { get; set; }
        /// <summary>
        /// Both null and empty count as no key; the unlicensed instance has an empty one.
        /// </summary>
        public bool HasApiKey => string.IsNullOrEmpty(ApiKey) == false;
        public int? Imo { get; set; }
        public string ImoAsString
        {
            get
            {
                // With no IMO the text is "N/A"; otherwise it is the number as text.
                if (Imo.HasValue == false)
                    return "N/A";

                return Imo.ToString();
            }
        }
        /// <summary>
        /// Taken from the file's TimeStamp. LicenseManager compares it to reject a file older than
        /// the license in use.
        /// </summary>
        public DateTime LicenseDate { get; private set; }
        public int ShipId { get; set; }
        public string ShipName { get; set; }
        public string Signature { get; private set; }

        /// <summary>
        /// ValidateSignature reports a mismatch by throwing LicenseSigningFailureException rather
        /// than by returning a value.
        /// </summary>
        private void VerifySignature(string data, string signature)
        {
            var validateSignature = new ValidateSignature();
            validateSignature.Validate(data, signature);
        }

        private static CpLicenseDataExchanged JsonToCpLicenseExchanged(Stream updateStream)
        {
            // Reads the whole stream. JSON member names must match the DataMember property names,
            // because none of them are renamed.
            var serializer = new DataContractJsonSerializer(typeof(CpLicenseDataExchanged));
            return (CpLicenseDataExchanged)serializer.ReadObject(updateStream);
        }

        public string AllModulesInfo
        {
            // Gives one module name per line, separated by CRLF, in file order. A null name
            // appears as an empty line, and with no features the result is an empty string.
            get { return string.Join("\r\n", _modulesLicensed.Select(p => p.ModuleName ?? "")); }
        }

        public string ExpiringModulesInfo
        {
            get
            {
                // Keeps modules whose end date is later than midnight yesterday and earlier than
                // midnight one month from today. For example, an end date of today at 00:00 is
                // included, while one falling exactly at midnight a month from today is not.
                return string.Join(
                    ", ",
                    _modulesLicensed
                        .Where(s => s.ModuleEnabledUntilDate < DateTime.Today.AddMonths(1) && s.ModuleEnabledUntilDate > DateTime.Today.AddDays(-1))
                        .Select(p => string.Format("{0}, expires {1:yyyy-MM-dd}", p.ModuleName, p.ModuleEnabledUntilDate)));
            }
        }

        public IModuleLicense AdpModule { get; private set; }
        public IModuleLicense ArcsModule { get; private set; }
        public IModuleLicense AvcsPrimarModule { get; private set; }
        public IModuleLicense DBookshelfModule { get; private set; }
        public IModuleLicense DigitalNtmModule { get; private set; }
        public IModuleLicense DLogModule { get; private set; }
        public IModuleLicense EnpModule { get; private set; }
        public IModuleLicense FleetManagerModule { get; private set; }
        public IModuleLicense MedicModule { get; private set; }
        public IModuleLicense PortProModule { get; private set; }
        /// <summary>
        /// Set from EncViewer.IsEnabled in the file; it stays false for the unlicensed and
        /// identity-only licenses.
        /// </summary>
        public bool IsVoyagePlanningEnabled { get; private set; }
    }
}
