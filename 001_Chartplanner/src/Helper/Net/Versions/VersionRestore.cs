/*
 * Replaces undefined Version components with zero.
 */
using System;

namespace Chartplanner.Helper.Net.Versions
{
    public static class VersionRestore
    {
        public static Version RestoreUndifined(this Version version)
        {
            return new Version(
                version.Major, 
                RepairIfUndifined(version.Minor), 
                RepairIfUndifined(version.Build), 
                RepairIfUndifined(version.Revision));
        }

        private static int RepairIfUndifined(int version)
        {
            // Version reports components that were not given as -1, so new Version(1, 2) becomes
            // 1.2.0.0.
            return version == -1 ? 0 : version;
        }
    }
}
