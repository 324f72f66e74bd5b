/*
 * Gives the rest of the program ADP SDK operations: application and data versions, licence status
 * and expiry, starting the SDK applications and wizards, online activation and saving the update
 * certificate. Each call gets its COM object from the shared wrapper, which creates the object on
 * first use. Several licence calls first require the V18 or V23 registry flag under the
 * update-wizard key. That flag is written by EnableV18SdkChanges, which GetAdpAppVersion reaches
 * after a successful version read. Activation combines a user dialog, key manager calls and an XML
 * exchange with the activation web service.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Xml;
using System.Xml.Linq;
using System.Linq;

using Dalmefen.Shared.Net.DateTimeHelpers;

using Chartplanner.License;
using Chartplanner.Manager;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.UserInteraction;
using ADP.Licensing;
using ADP.Updating;
using Chartplanner.Services.PermitsService;
using Microsoft.Win32;

namespace Chartplanner.ExternalSoftware.AdpSdkManager
{
    public class AdpSdkHelper : IAdpSdkHelper
    {
        private readonly IAdpAdkAppsWrapper _wrapper;

        /// <summary>
        /// The wrapper keeps its objects in static fields, so every helper shares them, and
        /// ReleaseSdkObjects on one helper releases them for all helpers.
        /// </summary>
        public AdpSdkHelper()
        {
            _wrapper = new AdpAdkAppsWrapper();
        }

        /// <summary>
        /// The flag is written as the string "1" only when neither flag already reads as set. The
        /// key is opened writable; if it is missing, AdpSdkException is thrown and the key is not
        /// created.
        /// </summary>
        private void EnableV18SdkChanges()
        {
            if (V18SdkChangesAreEnabled())
            {
                return;
            }

            using (RegistryKey localMachine = Registry.LocalMachine)
            {
                using (RegistryKey key = localMachine.OpenSubKey(updateWizKey, true))
                {
                    if (key == null)
                    {
                        throw new AdpSdkException("Cannot Enable V18 SDK Changes");
                    }
                    key.SetValue("Enable V18 SDK Changes", "1", RegistryValueKind.String);
                }
            }
        }

        /// <summary>
        /// This guard runs before licence and activation calls. It returns when either flag is set
        /// and otherwise throws, so the SDK call is never made.
        /// </summary>
        private void CheckV18SdkChangesAreEnabled()
        {
            var x = V18SdkChangesAreEnabled();
            if (x)
            {
                return;
            }
            throw new AdpSdkException("V18 SDK Changes are disabled");
        }

        /// <summary>
        /// Cancel ends the method before anything is contacted; Yes registers this computer as main
        /// and No registers it as backup. If the expiry date cannot be read, the success message
        /// ends after "valid until", because a null string concatenates as empty.
        /// </summary>
        public void ActivateAdpOnline()
        {
            try
            {
                var startupKey = new PermitFactory().GetAdpStartupKey.Get();

                DialogResultEnum dialogResult = new UserInteractionFactory().AskUser.Question("Main or backup ADP computer",
                    "The ADP startup key for " + LicenseFactory.Manager.CurrentLicense.ShipName + " is:" +
                    Environment.NewLine + startupKey + Environment.NewLine + Environment.NewLine +
                    "We will now ask UKHO to activate ADP." + Environment.NewLine + Environment.NewLine +
                    "Is this your main ADP computer ?" + Environment.NewLine +
                    "If you reply NO then this computer will be registered as the backup ADP computer.",
                    showCancel: true);

                if (dialogResult == DialogResultEnum.Cancel) return;
                bool isMain = dialogResult == DialogResultEnum.Yes;

                ActivateAdp(startupKey, isMain);

                var expiryDate = GetAdpLicenceExpiryDate();
                new UserInteractionFactory().InformUser.Inform(new InformUserRequest
                {
                    Title = "ADP activation success",
                    Message = "ADP was activated successfully. The license is valid until " + expiryDate?.ToString("yyyy-MM-dd")
                });
            }
            catch (Exception ex) when (ex.Message.ToLower().Contains("does not have an active") || ex.Message.ToLower().Contains("unknown apikey"))
            {
                // Only errors whose lower-cased message contains one of the two phrases are shown
                // here. Any other exception, including those from the dialog or the web request,
                // propagates to the caller.
                new UserInteractionFactory().InformUser.Inform(new InformUserRequest { Title = "Error", Message = ex.Message });
            }
        }

        /// <summary>
        /// On a 64-bit OS this points into WOW6432Node, where the 32-bit view of HKLM\SOFTWARE is
        /// stored.
        /// </summary>
        private string updateWizKey
        {
            get
            {
                return Environment.Is64BitOperatingSystem
                    ? @"SOFTWARE\WOW6432Node\CherSoft\UpdateWiz"
                    : @"SOFTWARE\CherSoft\UpdateWiz";
            }
        }

        /// <summary>
        /// Returns true when the V23 flag is "1"; otherwise the V18 flag decides. A missing key, a
        /// missing value or a non-string value gives false, because the as-cast yields null.
        /// </summary>
        private bool V18SdkChangesAreEnabled()
        {
            var sdk23Enabled = V23SdkChangesAreEnabled();
            if (sdk23Enabled)
            {
                return true;
            }
            using (var regKey = Registry.LocalMachine)
            {
                using (var sub = regKey.OpenSubKey(updateWizKey))
                {
                    if (sub == null)
                    {
                        return false;
                    }
                    var s = sub.GetValue("Enable V18 SDK Changes") as string;
                    return s != null && s == "1";
                }
            }
        }

        private bool V23SdkChangesAreEnabled()
        {
            using (var regKey = Registry.LocalMachine)
            {
                using (var sub = regKey.OpenSubKey(updateWizKey))
                {
                    if (sub == null)
                    {
                        return false;
                    }
                    var s = sub.GetValue("Enable V23 SDK Changes") as string;
                    return s != null && s == "1";
                }
            }

        }


        /// <summary>
        /// Limits the logging of consecutive COM failures in GetAdpAppVersion. The counter is
        /// static, so all helpers share it, and a successful read resets it.
        /// </summary>
        static readonly int _maxComExReport = 15;
        static int _comExReportsDone = 0;


        public Version GetAdpAppVersion()
        {
            try
            {
                var version = _wrapper.GetAdrs6Application().Version?.Replace(',', '.');
                EnableV18SdkChanges();
                _comExReportsDone = 0;
                return new Version(version);

            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                _comExReportsDone++;
                // For example, failures 1 to 15 are logged with their count, and failure 16 onward
                // stays silent until a success resets the counter.
                if (_comExReportsDone <= _maxComExReport)
                {
                    new LoggingFactory().Controller.CpLogger.Log($"{nameof(GetAdpAppVersion)}-{_comExReportsDone}: {ex.Message}");
                }
                return null;
            }
            catch (Exception ex)
            {
                new LoggingFactory().Controller.CpLogger.Log(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the oldest data version among the licensed areas, or null when no area has
        /// IsLicensed "Y". Licensed areas come from the key manager XML. Each area is matched by
        /// type and label to its UpdatedTo year and week in the update-state XML.
        /// </summary>
        public YearWeek GetAdpDataVersion()
        {
            // These are declared outside the try so that the catch can include whichever XML was
            // already read.
            string licenceStatus = null;
            string dataUpdateStatus = null;
            try
            {
                CheckV18SdkChangesAreEnabled();
                licenceStatus = _wrapper.GetKeyManagerApp().LicenceStatus;
                var licenceAreas = XDocument.Parse(licenceStatus)
                    .Descendants("LicenceAreaLicenceStatus")
                    .Where(item => item.Element("IsLicensed").Value == "Y");
                var licenceAreasList = new List<AdpLicenceArea>();
                foreach (var area in licenceAreas)
                {
                    licenceAreasList.Add(
                        new AdpLicenceArea(
                            licenceAreaType: area.Element("Type").Value,
                            licenceAreaLabel: area.Element("Label").Value
                        )
                    );
                }

                dataUpdateStatus = _wrapper.GetUpdateStateApp().DataUpdateStatus;
                var updateStates = XElement.Parse(dataUpdateStatus).Descendants("LicenceArea");
                var updateStatesList = new List<AdpLicenceAreaUpdateState>();
                foreach (var update in updateStates)
                {
                    updateStatesList.Add(
                        new AdpLicenceAreaUpdateState(
                            licenceAreaType: update.Element("Type").Value,
                            licenceAreaLabel: update.Element("Label").Value,
                            year: int.Parse(update.Element("UpdatedTo").Element("Year").Value),
                            week: int.Parse(update.Element("UpdatedTo").Element("WeekNo").Value)
                        )
                    );
                }

                List<AdpLicenceAreaUpdateState> licenceAreaUpdateStateList = new List<AdpLicenceAreaUpdateState>();

                // take the older GetDataVersion per Licence Area
                foreach (var areaLicenceNotUpdated in licenceAreasList)
                {
                    // SingleOrDefault throws if two update entries share the same type and label;
                    // the catch below wraps that error.
                    AdpLicenceAreaUpdateState update = updateStatesList
                        .Where(u => u.LicenceAreaType == areaLicenceNotUpdated.LicenceAreaType
                            && u.LicenceAreaLabel == areaLicenceNotUpdated.LicenceAreaLabel
                        ).SingleOrDefault();
                    // Year and week 0 give a sort key of 0, so such an area always sorts first and
                    // the result becomes YearWeek(0, 0).
                    if (update == null)
                    {
                        // a licence area was never updated
                        licenceAreaUpdateStateList.Add(new AdpLicenceAreaUpdateState(
                            licenceAreaType: areaLicenceNotUpdated.LicenceAreaType,
                            licenceAreaLabel: areaLicenceNotUpdated.LicenceAreaLabel,
                            year: 0,
                            week: 0));
                    }
                    else
                    {
                        licenceAreaUpdateStateList.Add(update);
                    }
                }

                // All Licence Areas must be updated
                var weakestLicenceAreaUpdateState = licenceAreaUpdateStateList
                    .OrderBy(u => u.Year * 100 + u.Week)
                    .FirstOrDefault();

                // The key orders by year and then by week. For example, year 7 week 52 gives 752
                // and year 8 week 1 gives 801, so the first of those is chosen.
                return weakestLicenceAreaUpdateState == null
                    ? null
                    : new YearWeek(weakestLicenceAreaUpdateState.Year, weakestLicenceAreaUpdateState.Week);


            }
            catch (Exception ex)
            {
                // Every failure, such as a COM error, a missing element or an unset flag, is
                // wrapped with both XML strings (null if not read yet), logged and thrown, with
                // the original kept as the inner exception.
                var exception = new Exception($"{nameof(GetAdpDataVersion)} error; licenceStatus='{licenceStatus}' dataUpdateStatus='{dataUpdateStatus}'", ex);
                new LoggingFactory().Controller.CpLogger.Log(exception);
                throw exception;
            }
        }

        public void StartDataUpdateWizard()
        {
            _wrapper.GetApplyDataUpdatesApp().StartWizard();
        }

        /// <summary>
        /// The Start methods only set Visible on the cached object, which is created by the first
        /// call.
        /// </summary>
        public void StartTotalTide()
        {
            _wrapper.GetTotalTideApp().Visible = true;
        }

        public void StartAdrs1345()
        {
            _wrapper.GetAdrs1345Application().Visible = true;
        }

        public void StartAdrs2()
        {
            _wrapper.GetAdrs2Application().Visible = true;
        }

        public void StartAdrs6()
        {
            _wrapper.GetAdrs6Application().Visible = true;
        }

        public void StartLights()
        {
            _wrapper.GetListOfLightsApp().Visible = true;
        }

        /// <summary>
        /// Call directly after closing the application with this method
        /// </summary>
        public void ReleaseSdkObjects()
        {
            // After this, the next Get or Start call creates new objects. It throws
            // AdpSdkException if any object still reports references.
            _wrapper.ReleaseImmediately();
        }

        /// <summary>
        /// Compares /LicenceStatus/State with "Active" exactly. Unlike the expiry and wizard calls,
        /// it does not check the registry flag. A missing State node throws NullReferenceException.
        /// </summary>
        public bool IsAdpActivated()
        {
            var kmAppStatus = _wrapper.GetKeyManagerApp().LicenceStatus;
            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(kmAppStatus);
            return xmlDoc.DocumentElement.SelectSingleNode("/LicenceStatus/State").InnerText == "Active";
        }

        /// <summary>
        /// Returns null when ExpiryDate is missing or unparsable. DateTime.TryParse uses the
        /// current culture.
        /// </summary>
        public DateTime? GetAdpLicenceExpiryDate()
        {
            CheckV18SdkChangesAreEnabled();
            var kmAppStatus = _wrapper.GetKeyManagerApp().LicenceStatus;
            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(kmAppStatus);
            if (xmlDoc.DocumentElement.SelectSingleNode("/LicenceStatus/ExpiryDate") != null
                && DateTime.TryParse(xmlDoc.DocumentElement.SelectSingleNode("/LicenceStatus/ExpiryDate").InnerText, out DateTime date)
                    )
            {
                return date;
            }

            return null;
        }

        public string GetLicenseWarningMessage()
        {
            return _wrapper.GetKeyManagerApp().LicenceWarningMessage;
        }

        public bool GetNeedToRunWizard()
        {
            return _wrapper.GetKeyManagerApp().NeedToRunWizard;
        }

        public bool StartLicenseWizard()
        {
            CheckV18SdkChangesAreEnabled();
            return _wrapper.GetKeyManagerApp().RunWizard(0);

        }

        #region private methods

        /// <summary>
        /// The order is: add the startup key, get the activation request, send it to the web
        /// service, then add the returned key. A duplicate-key COM error on the first AddKey is
        /// ignored, so activation can be repeated on a computer that already holds the startup key.
        /// Any other error stops the sequence.
        /// </summary>
        private void ActivateAdp(string startupKey, bool isMain)
        {
            new LoggingFactory().Controller.CpLogger.Log($"{nameof(ActivateAdp)}");
            CheckV18SdkChangesAreEnabled();

            try
            {
                new LoggingFactory().Controller.CpLogger.Log($"{nameof(ActivateAdp)} adding startup key");
                _wrapper.GetKeyManagerApp().AddKey(startupKey);
            }
            catch (System.Runtime.InteropServices.COMException ex) when (ex.Message.ToLowerInvariant().Contains("duplicate key"))
            {
                new LoggingFactory().Controller.CpLogger.Log($"{nameof(ActivateAdp)} ignoring duplicate key error: '{ex.Message}'");
            }

            new LoggingFactory().Controller.CpLogger.Log($"{nameof(ActivateAdp)} asking activation request");
            string activationRequest = _wrapper.GetKeyManagerApp().ActivationRequest(isMain);
            string updateKey = SubmitActivationRequest(activationRequest);
            new LoggingFactory().Controller.CpLogger.Log($"{nameof(ActivateAdp)} adding update key");
            _wrapper.GetKeyManagerApp().AddKey(updateKey);

            new LoggingFactory().Controller.CpLogger.Log($"{nameof(ActivateAdp)} done");
        }

        /// <summary>
        /// Posts the request XML to the URL from the SDK settings. An ErrorInfo child of the reply
        /// root raises AdpSdkException containing the whole reply. Otherwise the key is the text of
        /// Response/AKY, and a reply lacking either element throws NullReferenceException.
        /// </summary>
        private string SubmitActivationRequest(string activationRequest)
        {
            string url = _wrapper.GetSettingsApp().WebServiceURL_Activate;

            var webClient = new WebClient();
            webClient.Headers["Content-Type"] = "text/xml";
            new LoggingFactory().Controller.CpLogger.Log($"{nameof(SubmitActivationRequest)} sending activation request");
            string rawActivationResponse = webClient.UploadString(url, "POST", activationRequest);
            new LoggingFactory().Controller.CpLogger.Log($"{nameof(SubmitActivationRequest)} activation response received");
            var x = XDocument.Parse(rawActivationResponse);
            var rawErrorInfo = x.Root.Element("ErrorInfo");
            var rawResponse = x.Root.Element("Response");

            if (rawErrorInfo != null)
            {
                throw new AdpSdkException($"ActivationResponse has errors: '{rawActivationResponse}'");
            }

            return rawResponse.Element("AKY").Value;
        }

        /// <summary>
        /// The type and label of one licensed area; together they identify the area when matching
        /// update states.
        /// </summary>
        class AdpLicenceArea
        {
            public readonly string LicenceAreaType;
            public readonly string LicenceAreaLabel;

            public AdpLicenceArea(string licenceAreaType, string licenceAreaLabel)
            {
                LicenceAreaType = licenceAreaType;
                LicenceAreaLabel = licenceAreaLabel;
            }
        }

        /// <summary>
        /// An area's UpdatedTo year and week; 0 and 0 mark an area that was never updated.
        /// </summary>
        class AdpLicenceAreaUpdateState
        {
            public readonly string LicenceAreaType;
            public readonly string LicenceAreaLabel;
            public readonly int Year;
            public readonly int Week;

            public AdpLicenceAreaUpdateState(string licenceAreaType, string licenceAreaLabel, int year, int week)
            {
                LicenceAreaType = licenceAreaType;
                LicenceAreaLabel = licenceAreaLabel;
                Year = year;
                Week = week;
            }
        }

        /// <summary>
        /// Uses a new UpdateStateClass instead of the wrapper's cached object, so ReleaseSdkObjects
        /// does not release it. The JPEG is first encoded in memory and then written to a fixed
        /// file name inside the given folder.
        /// </summary>
        public void SaveAdpCertificate(string path)
        {
            // The next line saves the current ADP certificat as a bitmap image
            Bitmap bitmapImage = Image.FromHbitmap(new IntPtr((new UpdateStateClass()).DrawCertificate()));

            // Export the bitmap image as JPEG
            var file = System.IO.Path.Combine(path, "ADP Update Certificate.jpeg");
            // Any earlier certificate with the same name is replaced.
            if (System.IO.File.Exists(file))
            {
                System.IO.File.Delete(file);
            }
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                using (System.IO.FileStream fsJPEG_File = new System.IO.FileStream(file, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite))
                {
                    bitmapImage.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                    byte[] oJPEG_stream = ms.ToArray();
                    fsJPEG_File.Write(oJPEG_stream, 0, oJPEG_stream.Length);
                }
            }
        }
        #endregion
    }
}
