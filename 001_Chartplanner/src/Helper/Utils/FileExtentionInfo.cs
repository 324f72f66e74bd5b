/*
 * Looks up file-association strings, such as the command or executable registered for an
 * extension, by calling the Windows Shell function AssocQueryString through P/Invoke.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Chartplanner.Helper.Utils
{
    public class FileExtentionInfo
    {
        [Flags]
        public enum AssocF
        {
            Init_NoRemapCLSID = 0x1,
            Init_ByExeName = 0x2,
            /// <summary>
            /// Has the same value, 0x2, as Init_ByExeName.
            /// </summary>
            Open_ByExeName = 0x2,
            Init_DefaultToStar = 0x4,
            Init_DefaultToFolder = 0x8,
            NoUserSettings = 0x10,
            NoTruncate = 0x20,
            Verify = 0x40,
            RemapRunDll = 0x80,
            NoFixUps = 0x100,
            IgnoreBaseClass = 0x200
        }

        /// <summary>
        /// Values start at 1 and count up, so Executable is 2 and DDETopic is 10; they must match
        /// the native ASSOCSTR numbering.
        /// </summary>
        public enum AssocStr
        {
            Command = 1,
            Executable,
            FriendlyDocName,
            FriendlyAppName,
            NoOpen,
            ShellNewValue,
            DDECommand,
            DDEIfExec,
            DDEApplication,
            DDETopic
        }

        [DllImport("Shlwapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern uint AssocQueryString(
            AssocF flags,
            AssocStr str,
            string pszAssoc,
            string pszExtra,
            [Out] StringBuilder pszOut,
            [In][Out] ref uint pcchOut);

        public static string Get(AssocStr assocStr, string doctype)
        {
            uint pcchOut = 0;
            // The first call passes a null buffer and only writes the needed length into pcchOut,
            // in characters including the terminating null. The second call fills a buffer of that
            // capacity.
            AssocQueryString(AssocF.Verify, assocStr, doctype, null, null, ref pcchOut);

            var pszOut = new StringBuilder((int)pcchOut);
            AssocQueryString(AssocF.Verify, assocStr, doctype, null, pszOut, ref pcchOut);

            return pszOut.ToString();
        }
    }
}
