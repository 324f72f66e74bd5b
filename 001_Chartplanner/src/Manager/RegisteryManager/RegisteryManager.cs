/*
 * Registers and removes file-type associations under the current user's Software\Classes key.
 * AddFileTypeKeys points each given extension at the "Chartplanner" ProgID, whose open command
 * starts the running executable with the opened file as its argument, and then notifies the shell
 * once. Exceptions in AddFileTypeKeys are logged, not thrown. DeleteFileTypeRegisteryKeyIfExists
 * removes an extension's whole key tree when it is present.
 */
using System.Diagnostics;
using Chartplanner.Manager.Logmanager;
using Microsoft.Win32;
using System;
using System.Runtime.InteropServices;

namespace Chartplanner.Manager.RegisteryManager
{
    public static class RegisteryManager
    {
        [DllImport("shell32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern void SHChangeNotify(uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

        public static void AddFileTypeKeys(string[] fileTypes)
        {
            try
            {
                // The path of the running executable is used, so the association follows wherever
                // the program is started from.
                string appPath = Process.GetCurrentProcess().MainModule.FileName;

                for (int i = 0; i < fileTypes.Length; i++)
                {
                    SetFileTypeRegisteryKey("Chartplanner", fileTypes[i], appPath);
                }
            
                // Called once after the loop, not once per extension.
                SHChangeNotify(0x08000000, 0x0000, IntPtr.Zero, IntPtr.Zero);
            }
            catch (Exception ex)
            {
                new LoggingFactory().Controller.CpLogger.Log(ex);
            }
        }

        private static void SetFileTypeRegisteryKey(string applicationName, string type, string filepath)
        {
            // For the type ".pmt" this sets the default value of HKCU\Software\Classes\.pmt to
            // "Chartplanner". CreateSubKey opens the key if it already exists, so calling this
            // again overwrites the values.
            RegistryKey extensionKey = Registry.CurrentUser.CreateSubKey(@"Software\Classes\" + type);
            extensionKey.SetValue(null, applicationName ?? "");

            RegistryKey progIdKey = Registry.CurrentUser.CreateSubKey(@"Software\Classes\" + applicationName);
            progIdKey.SetValue(null, "Chartplanner");

            RegistryKey openCommandKey = Registry.CurrentUser.CreateSubKey(@"Software\Classes\" + applicationName + @"\shell\open\command");
            // Quoting both parts keeps paths with spaces as single arguments; the shell puts the
            // opened file's path in place of %1.
            openCommandKey.SetValue(null, "\"" + filepath + "\" \"%1\" ");
        }

        public static void DeleteFileTypeRegisteryKeyIfExists(string type)
        {
            string registryKeyPath = @"Software\Classes\" + type;
            // The key is opened only to test whether it exists, and is disposed before the delete.
            // DeleteSubKeyTree throws when the key is missing, which is why this test comes first.
            using (var key = Registry.CurrentUser.OpenSubKey(registryKeyPath))
            {
                if (key == null)
                    return;
            }

            Registry.CurrentUser.DeleteSubKeyTree(registryKeyPath);
        }
    }
}
