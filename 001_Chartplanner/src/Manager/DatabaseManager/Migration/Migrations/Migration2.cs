using System;
using System.Data.Entity;
using Chartplanner.DbModel;

namespace Chartplanner.Manager.DatabaseManager.Migration.Migrations
{
    /// <summary>
    /// When it is executed on the database, the last update date in cpsettings is reset
    /// </summary>
    public class Migration2 : IExecuteMigration
    {
        /// <summary>
        /// Executed 2nd
        /// </summary>
        public int SequenceNumber
        {
            // Runs after Migration1.
            get { return 2; }
        }

        /// <summary>
        /// Resets LastUpdate in the table cpsettings
        /// </summary>
        /// <param name="database"></param>
        public void Execute(Database database)
        {
            if (database == null)
            {
                throw new ArgumentNullException("database");
            }

            // The value is a fixed literal, so running this again leaves the same result.
            database.ExecuteSqlCommand(@"update CpSettings set LastUpdate='2000-01-01';");
        }
    }
}
