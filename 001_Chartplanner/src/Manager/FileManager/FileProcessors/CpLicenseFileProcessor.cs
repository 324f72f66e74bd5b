/*
 * Loads the license file at the given path in place of the current license and tells the user
 * which ship it is for. Known license failures are shown as errors. In every case, the file is
 * deleted if it is an application temp file, and the wait cursor is cleared.
 */
using Chartplanner.License;
using Chartplanner.License.Exceptions;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Storage;
using System;
using System.Windows;
using System.Windows.Input;

namespace Chartplanner.Manager.FileManager.FileProcessors
{
    internal class CpLicenseFileProcessor: IFileProcessor
    {
        public  void ProcessFile(string path)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                LicenseFactory.Manager.ReplaceOwnLicenseWithContentsOf(path);
                new UserInteractionFactory().InformUser.Inform(new InformUserRequest
                {
                    Title = "Chartplanner License",
                    Message = "Chartplanner license for " + LicenseFactory.Manager.CurrentLicense.ShipName + " has been loaded"
                });
            }
            catch (Exception ex)
            when(ex is LicenseFileTooOldException || ex is LicenseForAnotherVesselException || ex is LicenseSigningFailureException || ex is LicenseFileContentNotAsExpectedException || ex is NotSupportedException)
            {
                // Only the five listed exception types are shown here. Any other exception reaches
                // the caller after the finally block has run.
                new Chartplanner.Manager.UserInteractionFactory().Error.Show(ex);
            }
            finally
            {
                // Runs on success and failure alike, so a temp license file is removed even when
                // it was rejected.
                new TempPathFactory().TempPathController.DeleteFileIfItIsAChartplannerTempFile(path);
                Mouse.OverrideCursor = null;
            }
        }
    }
}
