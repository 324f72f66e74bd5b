/*
 * Reports installed and free physical memory through the Win32 GlobalMemoryStatusEx call, and this
 * process's working set.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Chartplanner.Manager.SupportManager.Controller.OS.Functions
{
    /// <summary>
    /// Memory figures in bytes: the machine's from Windows' GlobalMemoryStatusEx, Chartplanner's
    /// from its own process.
    /// </summary>
    internal class RamFunctions : IRamFunctions
    {
        /// <summary>
        /// It is a class, not a struct, so the [In, Out] marshalling fills this instance; the field
        /// order must match the native MEMORYSTATUSEX layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class MemoryStatusEx
        {
            /// <summary>
            /// The native call needs Length to hold the structure size before it is made, so it is
            /// set at construction.
            /// </summary>
            public uint Length = (uint)Marshal.SizeOf(typeof(MemoryStatusEx));
            public uint MemoryLoad;
            public ulong TotalPhys;
            public ulong AvailPhys;
            public ulong TotalPageFile;
            public ulong AvailPageFile;
            public ulong TotalVirtual;
            public ulong AvailVirtual;
            public ulong AvailExtendedVirtual;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GlobalMemoryStatusEx([In, Out] MemoryStatusEx buffer);

        public long GetInstalledRamMemory() => (long)GetMemoryStatus().TotalPhys;

        public long GetUnusedRamMemory() => (long)GetMemoryStatus().AvailPhys;

        public long GetChartplannerRamMemoryUsage() => Process.GetCurrentProcess().WorkingSet64;

        /// <summary>
        /// Each public method makes its own call, so installed and free memory come from separate
        /// snapshots.
        /// </summary>
        private static MemoryStatusEx GetMemoryStatus()
        {
            var status = new MemoryStatusEx();
            GlobalMemoryStatusEx(status);
            return status;
        }
    }
}
