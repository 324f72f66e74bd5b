// Stand-in for Squirrel's SquirrelAwareApp (see UpdateManager): no installer starts the program here, so no install, update, obsolete, uninstall or first-run event is ever raised.
using System;

namespace Squirrel
{
    public static class SquirrelAwareApp
    {
        public static void HandleEvents(
            Action<Version> onInitialInstall = null,
            Action<Version> onAppUpdate = null,
            Action<Version> onAppObsoleted = null,
            Action<Version> onAppUninstall = null,
            Action onFirstRun = null)
        {
        }
    }
}
