/*
 * Runs a catalog update from a file without prompting the user, by giving
 * ProcessChartplannerDbUpdate a confirmation handler that always agrees.
 */
using System.IO;
using Chartplanner.Manager.CatalogManager.Controller;
using Chartplanner.Manager.Logmanager;

namespace Chartplanner.Manager.TestManager
{
    internal class ConfirmSwitchOverToCatalogType : IConfirmSwitchOverToAnotherCatalogType
    {
        /// <summary>
        /// Always accepts, so a switch to another catalog type goes ahead unprompted.
        /// </summary>
        public bool Confirm( string message )
        {
            return true;
        }
    }

    public class SilentCatalogUpdate
    {
        public void Update( string pathToCatalogUpdate )
        {
            // A missing file is only logged: nothing is processed and no exception is raised.
            if ( !File.Exists( pathToCatalogUpdate ) )
            {
                new LoggingFactory().Controller.CpLogger.Log( "CP-923: " + pathToCatalogUpdate + " does not exist" );
                return;
            }

            new LoggingFactory().Controller.CpLogger.Log( "CP-923: Starting silent catalog update; " + pathToCatalogUpdate );
            new ProcessChartplannerDbUpdate( new ConfirmSwitchOverToCatalogType(), null ).Process( pathToCatalogUpdate, false );
        }
    }
}
