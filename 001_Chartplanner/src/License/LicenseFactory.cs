/*
 * Keeps the application's license state in one LicenseManager instance, exposed as
 * LicenseFactory.Manager. It holds the own license read from a file in the storage root and the
 * current license, which is either the own one or an impersonated one. Initialize loads the file,
 * or falls back to the unlicensed instance, and raises both change events. Replacing the license
 * checks the new text, writes it over the file and then calls Initialize. Impersonation changes
 * only the current license and raises only LicenseChanged, and checks for the unlicensed state
 * compare references with CpLicense.UnlicencedLicense.
 */
using Chartplanner.Helper.Utils;

namespace Chartplanner.License
{
    public class LicenseFactory : BaseFactory
    {
        public static ILicenseManager Manager = ServeInstance(() => LicenseManager.Instance);

        private class LicenseManager : ILicenseManager
        {
            private LicenseManager()
            {
            }

            /// <summary>
            /// Both start as the shared unlicensed instance, so ValidateIncomingLicense and
            /// IsLicensed see the empty state by reference before Initialize has run.
            /// </summary>
            public ICpLicense CurrentLicense { get; private set; } = CpLicense.UnlicencedLicense;
            public ICpLicense OwnLicense { get; private set; } = CpLicense.UnlicencedLicense;

            public void ReplaceOwnLicenseWith(string licenseFileContents)
            {
                // The new text is parsed, signature-checked and compared with the current license
                // before the disk is touched, so a rejected license leaves the stored file in
                // place.
                ValidateIncomingLicense(new CpLicense(licenseFileContents));

                var newLicenseFile = new Helper.Utils.FileInUseHelper(
                    new Chartplanner.Manager.UserInteractionFactory().AskUser);
                newLicenseFile.Do(() =>
                {
                    if (System.IO.File.Exists(LicenseFullFileNameInDataPath))
                    {
                        // The read-only attribute is cleared first because File.Delete throws
                        // UnauthorizedAccessException on a read-only file.
                        this.ResetReadOnlyFlag(LicenseFullFileNameInDataPath);
                        System.IO.File.Delete(LicenseFullFileNameInDataPath);
                    }
                    System.IO.File.WriteAllText(LicenseFullFileNameInDataPath, licenseFileContents);
                });

                // Re-reading the file makes the stored text the source of the new CurrentLicense
                // and OwnLicense and raises both events; the text is parsed and verified a second
                // time.
                Initialize();
            }
            public void ReplaceOwnLicenseWithContentsOf(string fullFileName)
            {
                ReplaceOwnLicenseWith(System.IO.File.ReadAllText(fullFileName));
            }

            private void ResetReadOnlyFlag(string fullFileName)
            {
                var fileInfo = new System.IO.FileInfo(fullFileName);

                if (fileInfo.Attributes.HasFlag(System.IO.FileAttributes.ReadOnly))
                {
                    // Clears only the ReadOnly bit and keeps all other attributes.
                    fileInfo.Attributes = fileInfo.Attributes & ~System.IO.FileAttributes.ReadOnly;
                }
            }

            /// <summary>
            /// While no license is loaded, any correctly signed file is accepted. Otherwise the
            /// file must carry the same ShipId and must not be older, and an equal LicenseDate
            /// passes, so the same file can be installed again. The reference is CurrentLicense, so
            /// during impersonation the impersonated license is the one compared.
            /// </summary>
            private void ValidateIncomingLicense(CpLicense incomingLicense)
            {
                // Skip validation if no license is present
                if (CurrentLicense == CpLicense.UnlicencedLicense)
                {
                    return;
                }

                if (incomingLicense.ShipId != CurrentLicense.ShipId)
                {
                    throw new License.Exceptions.LicenseForAnotherVesselException(
                        $"Chartplanner license is rejected. The license file is for another vessel ({incomingLicense.ShipId}) than the current one ({CurrentLicense.ShipId}).");
                }

                if (incomingLicense.LicenseDate < CurrentLicense.LicenseDate)
                {
                    throw new License.Exceptions.LicenseFileTooOldException(
                        $"Chartplanner license is rejected. The license file is older ({incomingLicense.LicenseDate}) than the current one ({CurrentLicense.LicenseDate}).");
                }
            }

            public void Initialize()
            {
                // Without a file both licenses become unlicensed, so any active impersonation also
                // ends.
                if (!System.IO.File.Exists(LicenseFullFileNameInDataPath))
                {
                    CurrentLicense = CpLicense.UnlicencedLicense;
                    OwnLicense = CpLicense.UnlicencedLicense;

                    InvokeLicenseChanged();
                    InvokeOwnLicenseChanged();
                    return;
                }

                // A bad signature or bad content throws here, before any assignment, so both
                // licenses stay unchanged and no event is raised.
                var incomingLicense = new CpLicense(System.IO.File.ReadAllText(LicenseFullFileNameInDataPath));

                // On the first call CurrentLicense is the unlicensed instance dated
                // DateTime.MinValue, so any file passes; later calls reject a file older than the
                // license in use.
                if (incomingLicense.LicenseDate < CurrentLicense.LicenseDate)
                {
                    throw new License.Exceptions.LicenseFileTooOldException($"Chartplanner license is rejected. The license file is older ({incomingLicense.LicenseDate}) than the current one ({CurrentLicense.LicenseDate}).");
                }

                CurrentLicense = incomingLicense;
                // Own and current become the same reference, which makes IsImpersonationActive
                // false.
                OwnLicense = CurrentLicense;

                // An ENC viewer license is installed from this license only when the viewer DLL is
                // present and lacks a valid license, and only if the installer accepts the
                // license.
                if (EncViewer.EncViewerLibrary.HasValidLicense() == false && EncViewer.EncViewerLibrary.IsEncxDllInstalled)
                {
                    var encxLicenseInstaller = new EncViewer.EncxLicenseInstaller();
                    if (encxLicenseInstaller.CanInstallLicense(CurrentLicense))
                        encxLicenseInstaller.InstallLicense(CurrentLicense);
                }

                InvokeLicenseChanged();
                InvokeOwnLicenseChanged();
            }

            private void InvokeOwnLicenseChanged()
            {
                this.OwnLicenseChanged?.Invoke();
            }

            /// <summary>
            /// Both licenses are checked for null before subscribers are notified, so a handler
            /// never sees a null license.
            /// </summary>
            private void InvokeLicenseChanged()
            {
                if (CurrentLicense is null)
                {
                    throw new System.Exception("Internal error 1 in LicenseManager");
                }

                if (OwnLicense is null)
                {
                    throw new System.Exception("Internal error 2 in LicenseManager");
                }

                this.LicenseChanged?.Invoke();
            }

            /// <summary>
            /// Fixed file name under Storage.IO.StorageRootPath, recomputed on every access.
            /// </summary>
            public string LicenseFullFileNameInDataPath => System.IO.Path.Combine(Storage.IO.StorageRootPath, "CpLicenseFile.cplf");

            public event System.Action LicenseChanged;
            public event System.Action OwnLicenseChanged;

            public static LicenseManager Instance = new LicenseManager();

            /// <summary>
            /// Impersonate a license by loading a license file.
            /// The own license is NOT overwritten or affected by this operation.
            /// You can revert back to your own license by calling "RevertToOwnLicense".
            /// </summary>
            public void Impersonate(byte[] licenseBytes)
            {
                // The bytes are decoded as UTF-8 and parsed and signature-checked like a file, but
                // none of the ship or date checks in ValidateIncomingLicense apply here.
                var incomingLicense = new CpLicense(System.Text.Encoding.UTF8.GetString(licenseBytes));

                // A license whose Fleet Manager module has not yet expired is refused, and the
                // current license stays as it was.
                if (incomingLicense.FleetManagerModule.IsModuleEnabled)
                {
                    throw new System.NotSupportedException("Cannot switch to a Chartplanner license that has an active Fleet Manager module");
                }
                
                CurrentLicense = incomingLicense;

                InvokeLicenseChanged();
            }

            /// <summary>
            /// Also reverts my own license
            /// </summary>
            public void RevertToUnlicensed()
            {
                CurrentLicense = CpLicense.UnlicencedLicense;
                OwnLicense = CpLicense.UnlicencedLicense;

                InvokeLicenseChanged();
                InvokeOwnLicenseChanged();
            }

            /// <summary>
            /// Impersonates from bare identity values; the resulting license has no signature and
            /// every module expired, as built by the matching CpLicense constructor.
            /// </summary>
            public void Impersonate(int imoOrEncOnlineId, int? imoToImpersonate, string vesselNameToImpersonate, string apikeyToImpersonate)
            {
                CurrentLicense = new CpLicense(imoOrEncOnlineId, imoToImpersonate, vesselNameToImpersonate, apikeyToImpersonate);
                InvokeLicenseChanged();
            }

            public void RevertToOwnLicense()
            {
                CurrentLicense = OwnLicense;
                InvokeLicenseChanged();
            }

            /// <summary>
            /// Compares references, so impersonation counts as active whenever CurrentLicense is a
            /// different object from OwnLicense, even if both were parsed from the same text.
            /// </summary>
            public bool IsImpersonationActive => CurrentLicense != OwnLicense;
            /// <summary>
            /// Depends only on OwnLicense, so impersonating while unlicensed still reports false.
            /// </summary>
            public bool IsLicensed => OwnLicense != CpLicense.UnlicencedLicense;
        }
    }
}
