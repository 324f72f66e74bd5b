/*
 * Factory class with no members of its own beyond those BaseFactory provides.
 */
using Chartplanner.Helper.Utils;

namespace Chartplanner.Manager.UsbManager
{
    class Functions : BaseFactory
    {
    }
}
