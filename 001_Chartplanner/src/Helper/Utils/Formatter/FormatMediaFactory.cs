/*
 * Each read of Controller or Functions constructs a new object. Its properties supply the USB
 * format controller, the USB precheck and the volume-label reader through
 * BaseFactory.ServeInstance, each with a constructor delegate.
 */
using Chartplanner.Manager.FormatManager.Controllers;
using Chartplanner.Manager.FormatManager.Functions;

namespace Chartplanner.Helper.Utils.Formatter
{
  public class FormatMediaFactory
  {
    public Controller Controller => new Controller();

    public Function Functions => new Function();
  }

  public class Controller : BaseFactory
  {
    public IFormatUsbStickController FormatUsbStickController => ServeInstance<IFormatUsbStickController>(() => new FormatUsbStickController());
  }

  public class Function : BaseFactory
  {
    public IPrecheckUsb PrecheckUsb => ServeInstance<IPrecheckUsb>(() => new PrecheckUsb());

    public IGetVolumeLabel GetVolumeLabel => ServeInstance<IGetVolumeLabel>(() => new GetVolumeLabel());
  }
}
