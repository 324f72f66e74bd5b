/*
 * One database migration step with a SequenceNumber, run against an Entity Framework Database.
 */
using System.Data.Entity;

namespace Chartplanner.Manager.DatabaseManager.Migration.Migrations
{
    public interface IExecuteMigration
    {
        int SequenceNumber { get; }
        void Execute(Database database);
    }
}
