/*
 * Reads the ENC catalog type from the single settings row and caches it in a static field that
 * every instance shares. Set writes the new value, clears the cache and saves. ResetCatalogType
 * clears the cache so that the next read goes back to the database.
 */
using System.Linq;
using Chartplanner.Manager.DatabaseManager;

namespace Chartplanner.Manager.CatalogUpdateManager.Repository
{
    public class EncCatalogType : IEncCatalogType
    {
        static string _encCatalogType;

        /// <summary>
        /// Single throws unless the settings table holds exactly one row. A null EncType is never
        /// cached, so it is queried again on every read.
        /// </summary>
        public string Get => _encCatalogType ?? (_encCatalogType = DatabaseConnectionManager.Entities.CpSettings.AsNoTracking().Single().EncType);
        public string DbType => Get.ToLower();

        public void Set(string encType)
        {
            DatabaseConnectionManager.Entities.CpSettings.First().EncType = encType;
            _encCatalogType = null;
            DatabaseConnectionManager.Entities.SaveChanges();
        }

        public bool IsAvcs => DbType.Equals("avcs");

        public string DisplayName => IsAvcs ? "AVCS" : "ENC";

        public bool IsSet => !string.IsNullOrEmpty(Get);

        public static void ResetCatalogType()
        {
            _encCatalogType = null;
        }
    }
}
