/*
 * Checks a JSON string against its given MD5 checksum.
 */
namespace Chartplanner.Manager.CatalogManager.Validators
{
    public interface IValidateChartplannerUpdatePackage
    {
        void ValidateChecksum(string jsonString, string jsonStringMd5);
    }
}
