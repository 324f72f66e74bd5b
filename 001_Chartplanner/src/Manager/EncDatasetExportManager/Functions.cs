/*
 * An empty BaseFactory subclass, exposed as the export factory's Functions property.
 */
using Chartplanner.Helper.Utils;

namespace Chartplanner.Manager.EncDatasetExportManager
{
    internal class Functions : BaseFactory
    {
    }
}
