/*
 * Lets the user select NtM update files and starts a background update for each one. Get returns
 * null on both paths, so no task info reaches the caller.
 */
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Utils;
using Chartplanner.Manager;
using Chartplanner.Utils.IO;

namespace Chartplanner.Services.NtmUpdateService
{
    internal class ViaOpenNtmUpdateFile : IGetNtmUpdate
    {
        public ITaskInfo Get()
        {
            string[] checkedFiles;
            if (!new IoFactory().Controller.OpenFileDialogController.ShowDialog(new OpenFileDialogRequest
                {
                    Filter = string.Format("NtM update file (*{0},*{1})|*{0};*{1}", ".ntm", ".ntm.0*")
                }, out checkedFiles))
            {
                return null;
            } 

            foreach (var file in checkedFiles)
            {
                // Each file starts its own background update, in the order the dialog returned
                // them.
                new NtmUpdateServiceFactory().NtmUpdateManager.UpdateFromFileInBackgroundTask(file);
            }

            return null;
        }
    }
}
