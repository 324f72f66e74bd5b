/*
 * Contract for exporting a dataset to the USB stick at a drive letter; it takes a progress reader,
 * a cancellation token and a pause token.
 */
using System.Threading;
using Chartplanner.BackgroundTasks;

namespace Chartplanner.Manager.UsbManager.Controller
{
    public interface IExportToUsb
    {
        void ExportToUsbStick(string dataset, char driveLetter, int encOnlineId, IProgressReader progress, CancellationToken cancellationToken, PauseToken pauseToken);
    }
}
