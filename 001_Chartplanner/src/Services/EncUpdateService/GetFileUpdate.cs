/*
 * Saves an ENC update request as a .dof file at a location the user picks. A save dialog suggests
 * update.dof. If the dialog does not succeed, nothing is written. Otherwise the request's
 * publications and starting week are written as an update-type DOF file.
 */
using Chartplanner.Helper.Net;
using Chartplanner.Manager.DofManager;
using Chartplanner.Utils.IO;

namespace Chartplanner.Services.EncUpdateService
{
    public class GetFileUpdate : IGetUpdate
    {
        public void Get(GetUpdateRequest request)
        {
            // A null request is rejected before any dialog is shown.
            Check.Argument.IsNotNull(request, nameof(request));
            var responseSave = new IoFactory().Controller.SaveFileDialogCtrl.SaveFileDialog(new SaveFileDialogRequest
            {
                FileName = "update.dof",
                DefaultExt = ".dof",
                Filter = "Dof file (.dof)|*.dof",
                RestoreDirectory = true
            });

            // A cancelled or failed dialog ends the call silently, with no file and no error.
            if (!responseSave.RunSuccessful)
            {
                return;
            }
            // The last argument joins the year with the week padded to two digits. For year 2023
            // and week 5 it gives "2023" + "05" = "202305"; for week 12 it gives "202312".
            new WriteDofFileFactory().WriteDofFile.Write(responseSave.ChoosenFileName,
                DofType.Update,
                $@"Update request wk{request.FromWeek}/{request.FromYear}",
                "0", "0",
                request.Publications,
                null,
                null,
                request.FromYear + request.FromWeek.ToString().PadLeft(2, '0'));
        }
    }
}
