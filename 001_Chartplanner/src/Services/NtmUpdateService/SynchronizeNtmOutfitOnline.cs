/*
 * Synchronizes the NtM outfit with the online service while showing a progress dialog. A wait
 * cursor is shown for the whole run and released when the using block ends. The service is pinged
 * first. When offline, the dialog shows a connection message and is left for the user to close. On
 * success, it reports that the outfit was saved and sets progress to 100. Any exception is shown
 * in an error dialog, and then the progress dialog is made closable and closed.
 */
using System;
using Chartplanner.Helper.Net;
using Chartplanner.Manager;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.NTM;
using Chartplanner.Model;

namespace Chartplanner.Services.NtmUpdateService
{
    public class SynchronizeNtmOutfitOnline : ISynchronizeNtmOutfit
    {
        /// <summary>
        /// Kept in a field so the catch block can reach the dialog opened inside the try.
        /// </summary>
        private IProgressIndicator _progressIndicator;

        public void Synchronize()
        {
            using (new UserInteractionFactory().WaitMouseCursor)
            {
                try
                {
                    _progressIndicator = new UserInteractionFactory().ShowProgressIndicator.ShowDialog("Synchronize ntm outfit", "Check internet connection", 0, 100, true, false);
                    if (!new NtmUpdateServiceFactory().PingOnlineNtmUpdateService.IsOnline())
                    {
                        _progressIndicator.SetMessage("Cannot connect to the internet. Please check your connection.");
                        _progressIndicator.SetCanClose(true);
                        // Returns without synchronizing. The dialog stays open with a close option
                        // enabled.
                        return;
                    }

                    _progressIndicator.SetMessage("Synchronize outfits");
                    // Progress moves only from 0 straight to 100, after this call returns.
                    new NtmUpdateServiceFactory().ExecuteSynchronize.Execute();
                    _progressIndicator.SetMessage("Outfit is saved to the Dalmefen server.");
                    _progressIndicator.SetProgressed(100);
                    _progressIndicator.SetCanClose(true);
                }
                catch (Exception exception)
                {
                    new UserInteractionFactory().Error.Show(exception);
                    _progressIndicator.SetCanClose(true);
                    _progressIndicator.Close();
                }
            }
        }
    }
}
