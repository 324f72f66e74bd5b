// Stand-in for Squirrel's SquirrelAwareApp: runs the callback that the installer's --squirrel-* argument asks for.
using System;
using System.Linq;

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
            var args = Environment.GetCommandLineArgs().Skip(1).ToArray();
            if (args.Length == 0)
            {
                return;
            }

            if (args[0] == "--squirrel-firstrun")
            {
                onFirstRun?.Invoke();
                return;
            }

            if (args.Length < 2 || !Version.TryParse(args[1], out var version))
            {
                return;
            }

            switch (args[0])
            {
                case "--squirrel-install":
                    onInitialInstall?.Invoke(version);
                    break;
                case "--squirrel-updated":
                    onAppUpdate?.Invoke(version);
                    break;
                case "--squirrel-obsolete":
                    onAppObsoleted?.Invoke(version);
                    break;
                case "--squirrel-uninstall":
                    onAppUninstall?.Invoke(version);
                    break;
            }
        }
    }
}
