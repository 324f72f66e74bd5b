/*
 * Gives the program one shared ChartplannerEntities context over the SQLite file in the storage
 * root. The static constructor runs ClearSQLiteCommandConnectionHelper.Initialise before any
 * member of this class is first used. The connection string and the context are each built lazily
 * on first access. ResetEntities disposes the context and clears both cached values, so the next
 * access rebuilds them from the current file location.
 */
using System;
using System.IO;
using Chartplanner.DbModel;
using static Chartplanner.Storage.IO;

namespace Chartplanner.Manager.DatabaseManager
{
    public class DatabaseConnectionManager
    {
        public static readonly string DatabaseFileName = "Chartplanner.sqlite";
        public static string DatabaseFullFileName => Path.Combine(StorageRootPath, DatabaseFileName);

        static DatabaseConnectionManager()
        {
            Helper.Utils.ClearSQLiteCommandConnectionHelper.Initialise();
        }

        private static string _connectionString;
        public static string ConnectionString
        {
            get
            {
                if (string.IsNullOrEmpty(_connectionString))
                {
                    // The file is checked only while no string is cached; once the string is
                    // built, later reads do not check again.
                    if (!File.Exists(DatabaseFullFileName))
                        throw new Exception("Database not found: " + DatabaseFullFileName);

                    // A UNC path gets two extra leading backslashes, e.g.
                    // \\srv\share\Chartplanner.sqlite becomes Data
                    // source=\\\\srv\share\Chartplanner.sqlite;version=3.
                    var shareStart = DatabaseFullFileName.StartsWith("\\\\") ? @"\\" : string.Empty;

                    _connectionString = $"Data source={shareStart}{DatabaseFullFileName};version=3";
                }

                Console.WriteLine("connection string = " + _connectionString);
                return _connectionString;
            }
        }

        public static void ResetEntities()
        {
            if (_entities != null)
            {
                _connectionString = null;
                _entities.Dispose();
                _entities = null;
            }
        }

        private static ChartplannerEntities _entities;
        public static ChartplannerEntities Entities
        {
            get
            {
                if (_entities == null)
                {
                    _entities = GetNewEntities();
                }

                return _entities;
            }
        }

        private static ChartplannerEntities GetNewEntities()
        {
            return new ChartplannerEntities(ConnectionString);
        }
    }
}
