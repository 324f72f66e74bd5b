/*
 * Tracks each SQLiteCommand created in the process through the library's static connection-change
 * event and, whenever any connection closes, detaches the commands whose connection is closed or
 * gone. Initialise has to run before commands are created, or those commands are not tracked.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace Chartplanner.Helper.Utils
{
    public static class ClearSQLiteCommandConnectionHelper
    {
        /// <summary>
        /// Shared by all connections; only the event handler changes it.
        /// </summary>
        static readonly List<SQLiteCommand> OpenCommands = new List<SQLiteCommand>();

        /// <summary>
        /// Use this method to make sure the Sqlite command cleanup is active
        /// </summary>
        public static void Initialise()
        {
            SQLiteConnection.Changed += SqLiteConnectionOnChanged;
        }

        private static void SqLiteConnectionOnChanged(object sender, ConnectionEventArgs connectionEventArgs)
        {
            /* A new command was created */
            if (connectionEventArgs.EventType == SQLiteConnectionEventType.NewCommand && connectionEventArgs.Command is SQLiteCommand)
            {
                OpenCommands.Add((SQLiteCommand)connectionEventArgs.Command);
            }
            /* A command is being disposed */
            else if (connectionEventArgs.EventType == SQLiteConnectionEventType.DisposingCommand && connectionEventArgs.Command is SQLiteCommand)
            {
                OpenCommands.Remove((SQLiteCommand)connectionEventArgs.Command);
            }

            if (connectionEventArgs.EventType == SQLiteConnectionEventType.Closed)
            {
                // Iterates over a copy because commands are removed from OpenCommands inside the
                // loop. Commands whose connection is still open stay tracked.
                foreach (var command in OpenCommands.ToList())
                {
                    if (command.Connection == null)
                    {
                        // Prevent error: "SQLiteCommand referenced a Connection object that has been disposed."
                        OpenCommands.Remove(command);
                    }
                    else if (command.Connection.State == System.Data.ConnectionState.Closed)
                    {
                        command.Connection = null;
                        OpenCommands.Remove(command);
                    }
                }
            }
        }
    }
}
