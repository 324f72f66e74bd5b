/*
 * Downloads permits of a given type for the current ship into a file the user picks, while driving
 * a progress indicator. It maps the permit type to a default file name, extension and display
 * name, checks that the permit service is online, asks for a save location, then has the permits
 * manager download and install them. For some types the saved file is also copied into local
 * permit storage. Failures are shown to the user instead of thrown, with an inactive-license
 * message handled separately.
 */
using System;

using Chartplanner.Helper.Utils;
using Chartplanner.Manager;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Manager.FileManager.PermitFileManager.PermitFileFactory;
using Chartplanner.PermitServiceReference;
using Chartplanner.Utils.IO;

using DateTimeHelpers = Dalmefen.Shared.Net.DateTimeHelpers;

namespace Chartplanner.Services.PermitsService
{
    public class GetPermitManager : IGetPermitManager
    {
        public bool Get(PermitType permitType, IProgressIndicator progressIndicator = null)
        {
            // Types not listed in the switch keep an empty name and extension.
            var fileExtension = "";
            var saveFileName = "";
            switch (permitType)
            {
                case PermitType.S63:
                    saveFileName = License.LicenseFactory.Manager.CurrentLicense.ShipName + "-Permits";
                    fileExtension = ".zip";
                    break;
                case PermitType.Enc:
                case PermitType.Avcs:
                case PermitType.Arcs:
                    // Uses the enum name, so Arcs gives the ship name followed by "-ArcsPermits".
                    saveFileName = $"{License.LicenseFactory.Manager.CurrentLicense.ShipName}-{permitType}Permits";
                    fileExtension = ".zip";
                    break;
                case PermitType.eNP:
                    saveFileName = License.LicenseFactory.Manager.CurrentLicense.ShipName + "-e-NP_Permits";
                    fileExtension = ".enp";
                    break;
                case PermitType.ADP: 
                    saveFileName = License.LicenseFactory.Manager.CurrentLicense.ShipName + "-ADP Permits";
                    fileExtension = ".pdf";
                    break;
            }

            // Display name for progress messages; a type missing from the switch shows as "?".
            var permitName = "?";
            switch (permitType)
            {
                case PermitType.Enc:
                case PermitType.Avcs:
                    permitName = "ENC";
                    break;
                case PermitType.Arcs:
                    permitName = "ARCS";
                    break;
                case PermitType.eNP:
                    permitName = "e-NP";
                    break;
                case PermitType.ADP:
                    permitName = "ADP";
                    break;
                case PermitType.S63:
                    permitName = "Electronical charts";
                    break;
            }

            using (new UserInteractionFactory().WaitMouseCursor)
            {
                // A caller-supplied indicator is reused, so messages and closing apply to the
                // caller's dialog; otherwise a new one with a 0 to 100 range is opened.
                if (progressIndicator == null)
                {
                    progressIndicator = new UserInteractionFactory().ShowProgressIndicator.ShowDialog("Downloading",
                        $"Initiate {permitName} permit download", 0, 100, true, false);
                }

                try
                {
                    // Being offline is reported in the indicator and returns false before any save
                    // dialog appears.
                    if (!new PermitFactory().PingOnlinePermitService.IsOnline())
                    {
                        progressIndicator.SetMessage("Cannot connect to the internet. Please check your connection.");
                        progressIndicator.SetCanClose(true);
                        return false;
                    }


                    // The default name ends with the year and a zero-padded week number, so week 5
                    // appends the year followed by 05.
                    var currentWeek = DateTimeHelpers.YearWeek.UtcNow;
                    var destination = new IoFactory().Controller.SaveFileDialogCtrl.SaveFileDialog(new SaveFileDialogRequest
                    {
                        FileName = $"{saveFileName}{currentWeek.Year}{currentWeek.Week:00}",
                        DefaultExt = fileExtension,
                        Filter = $"{permitType} Permit|*{fileExtension}",
                        RestoreDirectory = true
                    });

                    // A cancelled save dialog returns false with nothing downloaded.
                    if (!destination.RunSuccessful)
                    {
                        progressIndicator.SetMessage("No location for the permits was specified. Download action was cancelled.");
                        progressIndicator.SetCanClose(true);
                        return false;
                    }

                    progressIndicator.SetProgressed(25);
                    progressIndicator.SetMessage($"Obtain {permitName} permits");
                    new PermitFactory().PermitsManager.DownloadAndInstallPermits(destination.ChoosenFileName, permitType);

                    // For S63, AVCS and ADP the downloaded file is also copied to the storage path
                    // for the current ship, overwriting any earlier copy.
                    if (permitType == PermitType.S63 || permitType == PermitType.Avcs || permitType == PermitType.ADP)
                    {
                        var permitFileName = new PermitFileFactory().GetPermitStorage.GetFullFileName(permitType, License.LicenseFactory.Manager.CurrentLicense.ShipId);
                        System.IO.File.Copy(destination.ChoosenFileName, permitFileName, true);
                    }

                    progressIndicator.SetProgressed(100);
                    progressIndicator.SetMessage($"{permitName} permit download complete");
                    progressIndicator.SetCanClose(true);
                }
                catch (Exception e) when (e.Message.ToLower().Contains("does not have an active"))
                {
                    // The message is lowered before the search, so the match ignores case; the
                    // progress dialog is closed before the information message is shown.
                    progressIndicator.SetCanClose(true);
                    progressIndicator.Close();
                    new Chartplanner.Manager.UserInteractionFactory().InformUser.Inform(new Chartplanner.Manager.UserInteraction.InformUserRequest { Title = "Inactive license", Message = e.Message });
                }

                catch (Exception e)
                {
                    new UserInteractionFactory().Error.Show(e);

                    progressIndicator.SetCanClose(true);
                    progressIndicator.Close();
                }
            }
            return true;
        }
    }
}
