/*
 * Runs file operations in a retry loop that, on a locking or sharing IOException, asks the user
 * whether to try again and names the processes that hold the file. Do catches the exception.
 * GetProblemInfo pulls the path out of the message with TryToGetFileName and asks the Windows
 * Restart Manager, through WhoIsLocking, for the processes holding it. That text becomes both the
 * question and the message of the exception thrown when the user declines. IsLockingError and
 * WhoIsLocking are static and can be used on their own.
 */
using Chartplanner.Manager.UserInteraction;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Chartplanner.Helper.Utils
{
    public class FileInUseHelper
    {
        private readonly IAskUser _asker;
        public FileInUseHelper(IAskUser asker)
        {
            _asker = asker ?? throw new ArgumentNullException(nameof(asker));
        }

        /// <summary>
        /// Loops until retryableAction returns normally or the user answers No, so the action may
        /// run many times and must be safe to repeat. Any answer other than No retries.
        /// </summary>
        public void Do(Action retryableAction)
        {
            while (true)
            {
                /*
                 * When an IOException occurs that is not a PathTooLongException, FileNotFoundException or DirectoryNotFoundException,
                 * report which processes are locking the file and ask the user whether to retry
                 */
                try
                {
                    retryableAction();
                    break;
                }
                catch (IOException ioex) when (!(ioex is PathTooLongException || ioex is FileNotFoundException || ioex is DirectoryNotFoundException))
                {
                    var problemInfo = GetProblemInfo(ioex);
                    var question = problemInfo + Environment.NewLine + "Do you want Chartplanner to retry ?";
                    if (DialogResultEnum.No == _asker.Question("File access problem", question))
                    {
                        // The original exception is kept as InnerException, and the message gains
                        // the list of locking processes.
                        throw new IOException(problemInfo, ioex);
                    }
                }
            }
        }

        private string GetProblemInfo(IOException ioex)
        {
            var filename = TryToGetFileName(ioex);
            // The Restart Manager is not queried when no existing path could be found in the
            // message.
            List<Process> lockingProcesses = (!string.IsNullOrEmpty(filename)) ? WhoIsLocking(filename) : null;
            var builder = new StringBuilder();
            builder.AppendLine(ioex.Message);
            if (lockingProcesses != null && lockingProcesses.Count > 0)
            {
                builder.AppendLine();
                builder.AppendLine("Processes that are locking the file:");
                foreach (var lockingProcess in lockingProcesses)
                {
                    // A MachineName of "." stands for the local computer. Example line: 'app' (pid
                    // 4120),  running on this PC.
                    builder.AppendLine(string.Format("'{0}' (pid {1}),  running on {2}", lockingProcess.ProcessName, lockingProcess.Id, (lockingProcess.MachineName == ".") ? "this PC" : lockingProcess.MachineName));
                }
            }

            return builder.ToString();
        }

        private string TryToGetFileName(IOException ioex)
        {
            /*
             * Exception messages standard look like:
             * The process cannot access the file 'C:\Data\example\palette.txt' because it is being used by another process.
             */
            string[] splittedMessage = ioex.Message.Split('\'');
            if (splittedMessage.Length > 1 && File.Exists(splittedMessage[1]))
            {
                /*  splittedMessage[1] should be path */
                return splittedMessage[1];
            }
            return null;
        }

        public static bool IsLockingError(IOException ioException)
        {
            if (string.IsNullOrWhiteSpace(ioException.Message))
            {
                return false;
            }
            // Matches lower-cased English phrases, so a message in another language returns false.
            var message = ioException.Message.ToLower();

            return (message.Contains("access to the path") && message.Contains("is denied")) ||
                   (message.Contains("because it is being used by another process")) ||
                   (message.Contains("the process cannot access the file")) ||
                   (message.Contains("is being used by another process"));
        }

        /// <summary>
        /// Returns the processes that are locking the given file, using the Restart Manager.
        /// More technical information on:
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa373661.aspx
        /// </summary>
        public static List<Process> WhoIsLocking(string path)
        {
            uint handle;
            // A fresh GUID gives this session a unique key.
            string key = Guid.NewGuid().ToString();

            List<Process> processes = new List<Process>();
            // A non-zero result means no session started; the throw comes before the try, so there
            // is no session to end.
            int res = RmStartSession(out handle, 0, key);

            if (res != 0)
            {
                throw new Exception("Could not begin restart session.  Unable to determine file locker.");
            }

            try
            {
                const int ERROR_MORE_DATA = 234;
                uint pnProcInfoNeeded = 0,
                pnProcInfo = 0,
                lpdwRebootReasons = RmRebootReasonNone;

                var resources = new string[] { path };

                // Registers only this one file, with no applications or services.
                res = RmRegisterResources(handle, (uint)resources.Length, resources, 0, null, 0, null);

                if (res != 0)
                    throw new Exception("Could not register resource.");

                // The first call passes no array. A result of 0 means no process holds the file
                // and the empty list is returned; 234 means pnProcInfoNeeded now holds the count.
                res = RmGetList(handle, out pnProcInfoNeeded, ref pnProcInfo,
                    null, ref lpdwRebootReasons);

                if (res == ERROR_MORE_DATA)
                {
                    // Create an array to store the process results
                    var processInfo = new RmProcessInfo[pnProcInfoNeeded];
                    pnProcInfo = pnProcInfoNeeded;

                    // Get the list
                    res = RmGetList(handle, out pnProcInfoNeeded,
                        ref pnProcInfo, processInfo, ref lpdwRebootReasons);

                    if (res == 0)
                    {
                        processes = new List<Process>((int)pnProcInfo);

                        // Enumerate all of the results and add them to the 
                        // list to be returned
                        for (int i = 0; i < pnProcInfo; i++)
                        {
                            try
                            {
                                // A process that exited after the list was taken makes
                                // GetProcessById throw ArgumentException. It is skipped, so the
                                // list can be shorter than pnProcInfo.
                                processes.Add(Process.GetProcessById(processInfo[i].Process.dwProcessId));
                            }
                            // catch the error -- in case the process is no longer running
                            catch (ArgumentException) { }
                        }
                    }
                    else
                        throw new Exception("Could not list processes locking resource.");
                }
                else if (res != 0)
                    throw new Exception("Could not list processes locking resource. Failed to get size of result.");
            }
            finally
            {
                // Runs after success and after any throw inside the try, so the session opened
                // above is ended.
                RmEndSession(handle);
            }

            return processes;
        }

        private const int RmRebootReasonNone = 0;
        private const int CCH_RM_MAX_APP_NAME = 255;
        private const int CCH_RM_MAX_SVC_NAME = 63;

        enum RmAppType
        {
            RmUnknownApp = 0,
            RmMainWindow = 1,
            RmOtherWindow = 2,
            RmService = 3,
            RmExplorer = 4,
            RmConsole = 5,
            RmCritical = 1000
        }

        /// <summary>
        /// Mirrors the layout of the native RM_UNIQUE_PROCESS. The start-time field is never read
        /// but must stay, so each array element has the native size.
        /// </summary>
        readonly struct RM_UNIQUE_PROCESS
        {
            public readonly int dwProcessId;

            [Obsolete]
            readonly FILETIME ProcessStartTime;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct RmProcessInfo
        {
            public RM_UNIQUE_PROCESS Process;
            /// <summary>
            /// The +1 leaves room for the terminating null; the sizes must match the native
            /// RM_PROCESS_INFO so the array filled by RmGetList lines up.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_APP_NAME + 1)]
            readonly string strAppName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_SVC_NAME + 1)]
            readonly string strServiceShortName;

            readonly RmAppType ApplicationType;
            readonly uint AppStatus;
            readonly uint TSSessionId;
            [MarshalAs(UnmanagedType.Bool)]
            readonly bool bRestartable;
        }


        // http://msdn.microsoft.com/en-us/library/windows/desktop/aa372373.aspx
        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        static extern int RmRegisterResources(uint pSessionHandle,
             uint nFiles,
             string[] rgsFilenames,
             uint nApplications,
             [In] RM_UNIQUE_PROCESS[] rgApplications,
             uint nServices,
             string[] rgsServiceNames);


        [DllImport("rstrtmgr.dll", CharSet = CharSet.Auto)]
        static extern int RmStartSession(out uint pSessionHandle,
             int dwSessionFlags, string strSessionKey);

        [DllImport("rstrtmgr.dll")]
        static extern int RmEndSession(uint pSessionHandle);

        [DllImport("rstrtmgr.dll")]
        static extern int RmGetList(
            uint dwSessionHandle,
            out uint pnProcInfoNeeded,
            ref uint pnProcInfo,
            [In, Out] RmProcessInfo[] rgAffectedApps,
            ref uint lpdwRebootReasons);
    }
}
