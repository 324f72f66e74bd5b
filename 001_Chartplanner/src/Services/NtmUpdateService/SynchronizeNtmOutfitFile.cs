/*
 * Writes outfit synchronization data to a DOF file the user picks in a save dialog, with
 * SynchronizeWeeklyNtm.dof suggested as the name. Cancelling the dialog returns without writing
 * anything.
 */
using Chartplanner.Utils.IO;

namespace Chartplanner.Services.NtmUpdateService
{
    public class SynchronizeNtmOutfitFile : ISynchronizeNtmOutfit
    {
        public void Synchronize()
        {
            var saveRequest = new SaveFileDialogRequest  { FileName = "SynchronizeWeeklyNtm.dof", DefaultExt = ".dof", Filter = "Dof file (.dof)|*.dof", RestoreDirectory = true };
            var saveResponse = new IoFactory().Controller.SaveFileDialogCtrl.SaveFileDialog(saveRequest);
            if (!saveResponse.RunSuccessful)
            {
                return;
            }

            var writeNtmDofFile = new NtmUpdateServiceFactory().WriteNtmDofFile;
            var writeRequest = new WriteNtmDofFileRequest { DofType = Manager.DofManager.DofType.NtmSync, FileName = saveResponse.ChoosenFileName };
            writeNtmDofFile.Write(writeRequest);
        }
    }
}
