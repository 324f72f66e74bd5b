// Stand-in for the ADP desktop SDK's COM registration: the SDK is not installed here, so every SDK object fails to be created as an unregistered COM class does.
using System.Runtime.InteropServices;

namespace ADP
{
    internal static class NotInstalled
    {
        /// <summary>
        /// REGDB_E_CLASSNOTREG, which COM gives for a class that no installed software registers.
        /// </summary>
        private const int ClassNotRegistered = unchecked((int)0x80040154);

        internal static COMException Error(string className) =>
            new COMException($"Retrieving the COM class factory for component {className} failed: class not registered (the ADP SDK is not installed).", ClassNotRegistered);
    }
}
