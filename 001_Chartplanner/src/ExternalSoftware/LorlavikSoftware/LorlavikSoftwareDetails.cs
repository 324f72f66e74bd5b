/*
 * Locates the reader program from its registered open command under HKEY_LOCAL_MACHINE, trying the
 * newer command key first and then the older one. It reports the program's path and file version,
 * and whether a newer version is configured in the global settings. Path and Version each repeat
 * the registry and file lookups on every access.
 */
using System;
using System.Diagnostics;
using System.IO;
using Chartplanner.Helper.Utils.Registery;
using Chartplanner.Manager.Settings;
using Microsoft.Win32;

namespace Chartplanner.ExternalSoftware.LorlavikSoftware
{
	public class LorlavikSoftwareDetails : ILorlavikSoftwareDetails
	{
		public static string REGISTRY_LorlavikReaderPath = @"SOFTWARE\Classes\Oberon.readerPack\shell\openReaderPack\command";
		public static string REGISTRY_LorlavikReaderPath_Old = @"SOFTWARE\Classes\Oberon.readerPack\shell\open\command";

		public string Path => GetPath();
		public System.Version Version => GetVersion();
		public bool IsInstalled => !string.IsNullOrEmpty(Path);
		public bool IsNewVersionAvailable => GetIsNewVersionAvailable();

		private string GetPath()
		{
			var value = GetRegistryKeyValue.Get(Registry.LocalMachine, REGISTRY_LorlavikReaderPath, string.Empty);
			if (string.IsNullOrEmpty(value))
			{
				value = GetRegistryKeyValue.Get(Registry.LocalMachine, REGISTRY_LorlavikReaderPath_Old, string.Empty);
			}

			// A missing value, or one without quotes, is treated as not installed.
			if (string.IsNullOrEmpty(value) || !value.Contains("\"")) return string.Empty;

			// The executable is the text between the first pair of double quotes; for example, a
			// command "C:\R\r.exe" "%1" gives C:\R\r.exe.
			var path = value.Split('"')[1];
			if (!File.Exists(path)) return string.Empty;

			return path;
		}

		private System.Version GetVersion()
		{
			var value = GetRegistryKeyValue.Get(Registry.LocalMachine, REGISTRY_LorlavikReaderPath, string.Empty);
			if (string.IsNullOrEmpty(value))
			{
				value = GetRegistryKeyValue.Get(Registry.LocalMachine, REGISTRY_LorlavikReaderPath_Old, string.Empty);
			}
			if (string.IsNullOrEmpty(value) || !value.Contains("\"")) return new System.Version(0, 0, 0, 0);

			var path = value.Split('"')[1];
			if (!File.Exists(path)) return new System.Version(0, 0, 0, 0);

			var info = FileVersionInfo.GetVersionInfo(path);
			return new System.Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
		}

		private bool GetIsNewVersionAvailable()
		{
			var version = GlobalSettingsManager.GetSetting(s => s.DBookShelfSwVersion);
			if (version == null) return false;
			return version > Version;
		}
	}
}
