/*
 * Reports whether the program registered under the logbooks open command is installed, where it
 * is, and its file version. The registry and the file system are read again on every property
 * access.
 */
using System.Diagnostics;
using System.IO;
using Chartplanner.Helper.Utils.Registery;
using Chartplanner.Manager.Settings;
using Microsoft.Win32;

namespace Chartplanner.ExternalSoftware.DLogSoftware
{
	public class DLogSoftwareDetails : IDlogSoftwareDetails
	{
		public string ProgramPath => GetProgramPath();

		public string RegistryPath => @"SOFTWARE\Classes\logbooks\shell\open\command";

		public System.Version Version => GetVersion();

		public bool IsInstalled => !string.IsNullOrEmpty(ProgramPath);

		public bool IsNewVersionAvailable => GlobalSettingsManager.GetSetting(s => s.DLogSwVersion) > Version;

		private string GetProgramPath()
		{
			var value = GetRegistryKeyValue.Get(Registry.LocalMachine, RegistryPath, string.Empty);
			if (string.IsNullOrEmpty(value)) return null;

			// The executable is the command text before the first '%'; for example,
			// "C:\App\app.exe %1" gives "C:\App\app.exe" after trimming.
			var path = value.Split('%')[0].Trim();
			if (!File.Exists(path)) return string.Empty;

			return path;
		}

		private System.Version GetVersion()
		{
			var value = GetRegistryKeyValue.Get(Registry.LocalMachine, RegistryPath, string.Empty);
			if (string.IsNullOrEmpty(value)) return new System.Version(0, 0, 0, 0);

			var path = value.Split('%')[0].Trim();
			if (!File.Exists(path)) return new System.Version(0, 0, 0, 0);

			var info = FileVersionInfo.GetVersionInfo(path);
			return new System.Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
		}
	}
}
