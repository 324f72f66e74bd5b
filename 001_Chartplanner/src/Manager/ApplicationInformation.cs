/*
 * Reads and writes application-wide settings kept in the single CpSettings row, and reports the
 * entry assembly's name and version. The getters read with AsNoTracking. The setters load a
 * tracked entity, assign the new value and save it straight away, so each assignment is its own
 * database write.
 */
using System;
using System.Data.Entity.Core;
using System.Linq;
using System.Reflection;
using Chartplanner.Manager.DatabaseManager;

namespace Chartplanner.Manager
{
    static class ApplicationInformation
    {
        public static DateTime LastCatalogUpdate 
        {
            get
            {
                // Single throws unless exactly one settings row exists. A null LastUpdate falls
                // through to the fixed fallback date on the next line.
                var tmp = DatabaseConnectionManager.Entities.CpSettings.AsNoTracking().Single()?.LastUpdate;
                return tmp ?? new DateTime(1900, 1, 1);
            }
            set
            {
                DatabaseConnectionManager.Entities.CpSettings.Single().LastUpdate = value;
                DatabaseConnectionManager.Entities.SaveChanges();
            }
        }

        public static int LastExecutedDatabaseMigration
        {
            get
            {
                try
                {
                    return DatabaseConnectionManager.Entities.CpSettings.AsNoTracking().Single().LastExecutedDatabaseMigration;
                }
                catch (EntityCommandExecutionException e) when (e.InnerException?.Message.Contains("LastExecutedDatabaseMigration") ?? false)
                {
                    // A command failure is turned into migration 0 only when its inner message
                    // names this column. Any other failure propagates.
                    return 0;
                }
            }
            set
            {
                DatabaseConnectionManager.Entities.CpSettings.Single().LastExecutedDatabaseMigration = value;
                DatabaseConnectionManager.Entities.SaveChanges();
            }
        }


        public static AssemblyName AssemblyName
        {
            get
            {
                // GetEntryAssembly can return null, for example under a test host. A placeholder
                // name with version 1.0 is then returned, so callers always get a name and a
                // version.
                var version = Assembly.GetEntryAssembly()?.GetName();
                if (version == null)
                {
                    version = new AssemblyName("UNIT_TEST");
                    version.Version = new Version(1,0);
                }

                return version;
            }
        }
    }
}
