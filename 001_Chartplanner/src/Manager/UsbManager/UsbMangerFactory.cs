/*
 * Hands out the USB stick finder and USB export controller through BaseFactory.ServeInstance, and
 * holds a settable Functions object created for each factory.
 */
using Chartplanner.Helper.Utils;
using Chartplanner.Manager.UsbManager.Controller;

namespace Chartplanner.Manager.UsbManager
{
    class UsbMangerFactory : BaseFactory
    {
        public IStickFinder StickFinder => ServeInstance<IStickFinder>(() => new StickFinder());
        public IExportToUsb ExportToUsbStick => ServeInstance<IExportToUsb>(() => new ExportToUsb());
        public Functions Functions { get; set; } = new Functions();
    }
}
