/*
 * Factory that creates IMessage objects, which are disposable.
 */
namespace Chartplanner.Helper.Utils.MAPI
{
    public interface ICreateMessage
    {
        IMessage Create();
    }
}
