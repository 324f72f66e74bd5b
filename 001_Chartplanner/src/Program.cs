/*
 * Entry point that decides, from command-line arguments and Squirrel setup events, whether to run
 * the interactive planner, hand a file to an already running instance, or do a one-off headless
 * task. Main first lets Squirrel handle setup events and returns at once if one occurred. It then
 * installs exception logging, registers with the single-instance coordinator and checks the
 * dump-database, silent-catalog-update and silent-data-set-update switches, each of which returns
 * early. Otherwise it may apply pending updates, then prepares registry, backups, default files,
 * database, license and settings, and runs App. CleanupBeforeMainExit follows every path that
 * enters the try block. A relaunch happens when updates were applied or the UI exited with the
 * restart code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Chartplanner.Manager;
using Chartplanner.Manager.ApplicationManager;
using Chartplanner.Manager.BackupManager;
using Chartplanner.Manager.CatalogManager.Controller;
using Chartplanner.Manager.ChartplannerUpdateManager;
using Chartplanner.Manager.DatabaseManager;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.RegisteryManager;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.SilentDataSetUpdateManager;
using Chartplanner.Manager.TestManager;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Storage;
using Chartplanner.Windows;
using Squirrel;

namespace Chartplanner
{
	public class Program
	{
		/// <summary>
		/// Set in Main from HandleSetupEvents. It is true when Squirrel recognised this as an
		/// installed app, which enables applying updates and the Squirrel restart path.
		/// </summary>
		public static bool IsSquirrelAware = false;
		
		/// <summary>
		/// WPF windows and message boxes need a single-threaded apartment, so Main must keep this
		/// attribute.
		/// </summary>
		[STAThread]
		public static int Main(string[] args)
		{
			// Holding left Ctrl and left Shift at launch shows the raw arguments in a message box,
			// before any other startup step.
			if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift))
			{
				MessageBox.Show("args: " + string.Join(" ", args ?? new string[] { }), "Chartplanner is starting");
			}

			// log command line args that may be associated with squirrel packages for debug purposes
			if (args != null && args.Any(a => a.IndexOf("squirrel", StringComparison.InvariantCultureIgnoreCase) >= 0))
			{
				LogSetupEvent("args: " + string.Join(" ", args ?? new string[] { }));
			}

			// During install, update, obsolete or uninstall events the process only creates or
			// removes shortcuts and then returns 0 without showing any UI.
			bool exitSoonBecauseOfSquirrelEvent;
			IsSquirrelAware = HandleSetupEvents(out exitSoonBecauseOfSquirrelEvent);
			if (exitSoonBecauseOfSquirrelEvent)
			{
				LogSetupEvent("will exit now because of Squirrel event");
				return 0;
			}

			// Becomes true either when pending updates were applied from local storage or when the
			// UI exits with the restart exit code. It is read after cleanup to decide whether to
			// relaunch.
			bool applySquirrelUpdatesBeforeShutdown = false;

			try
			{ 
				// Both handlers are attached first inside the try, so exceptions from all later
				// startup steps are reported.
				SetupOptionalFirstChanceExceptionLogger(args);

				SetupGlobalUnhandledExceptionHandler();

				var loggingController = new LoggingFactory().Controller;
				loggingController.CpLogger.Log($"Chartplanner {ApplicationVersion.GetVersion()} is starting; StorageRootPath={Storage.IO.StorageRootPath}");
				if (args != null && args.Length > 0)
				{
					loggingController.CpLogger.Log($"Args: {string.Join(" ", args)}");
				}
				loggingController.CpLogger.Log($"Chartplanner software updates are {(IsSquirrelAware ? "enabled" : "disabled")}");


				// RegisterInstance must precede IsPrimaryInstance. A secondary instance started
				// with exactly one qualifying file hands its arguments over and returns 0. With
				// any other arguments it carries on as a separate full instance.
				var instanceCoordinator = Helper.Utils.Common.SingleInstanceCoordinator.Singleton;
				instanceCoordinator.RegisterInstance();
				if ( WeHaveWorkForThePrimaryInstance(args) && ((!instanceCoordinator.IsPrimaryInstance()))) {
					instanceCoordinator.HandOverToPrimaryInstance(args);
					return 0;
				}

				// The headless switches are checked in this order and each returns without showing
				// UI. If several are given, only the first one matched runs.
				if (IsCommandLine(args, Defines.CommandLineParamDumpDatabase))
				{
					var currentAppDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
					var createDatabaseOuput = new CreateDatabaseOuput(currentAppDirectory);
					createDatabaseOuput.CreateJsonFromDatabase();
					return 0;
				}

				if (IsCommandLine(args, Defines.CommandLineParamSilentCatalogUpdate))
				{
					DatabaseMigrator.Migrate();
					// The file is the argument right after the switch. For {x, <switch>, path},
					// cmdArgIndex is 1 and args[2] is passed to Update.
					var cmdArgIndex = Array.FindIndex(args, f => f.Equals(Defines.CommandLineParamSilentCatalogUpdate, StringComparison.InvariantCultureIgnoreCase));
					var silentCatalogUpdate = new SilentCatalogUpdate();
					var fileToUpdate = args[cmdArgIndex + 1];
					silentCatalogUpdate.Update(fileToUpdate);
					return 0;
				}

				if (IsCommandLine(args, Defines.CommandLineParamSilentDataSetUpdate))
				{
					var loggingFactory = new LoggingFactory();
					loggingFactory.Controller.CpLogger.Log("CP-1113 START");
					License.LicenseFactory.Manager.Initialize();

					var silentDataSetUpdateManager = new SilentDataSetUpdateManager();
					// The manager's result is reduced to two values: 0 maps to SUCCESS_CODE and
					// anything else to ERROR_CODE.
					var exitCode = silentDataSetUpdateManager.Update(args);
					loggingFactory.Controller.CpLogger.Log(string.Format("CP-1113 result: {0}", exitCode));
					return (exitCode == 0 ? Defines.SUCCESS_CODE : Defines.ERROR_CODE);
				}

				// Secondary instances skip this step, so only the primary instance applies updates
				// from local storage.
				if (IsSquirrelAware && instanceCoordinator.IsPrimaryInstance())
				{
					LoggingFactory loggingFactory = new LoggingFactory();
					loggingFactory.Controller.CpLogger.Log($"CP-853 ApplyAllUpdatesFromLocalStorage");
					var updateManager = new ChartplannerVersionFactory().ChartplannerVersionManager;
					applySquirrelUpdatesBeforeShutdown = updateManager.ApplyAllUpdatesFromLocalStorage();
				}
                // When updates were applied, the UI is not started at all; control falls through
                // to cleanup and the restart below.
                if (!applySquirrelUpdatesBeforeShutdown)
                {
                    LoggingFactory loggingFactory = new LoggingFactory();
                    loggingFactory.Controller.CpLogger.Log($"CP-853 HandleFileExtensionRegistrations");
                    HandleFileExtensionRegistrations();

                    loggingFactory.Controller.CpLogger.Log($"CP-853 RestoreIfBackupExists");
                    BackupDatabaseController.RestoreIfBackupExists();
                    BuildDefaultStorageDirectory.CopyDefaultDatabaseFiles();
                    BuildDefaultStorageDirectory.CopyDefaultFiles();

                    RestartManager.Instance.CancelRestart();
                    loggingFactory.Controller.CpLogger.Log($"CP-853 CancelRestart done");

                    // If this throws, migration, license initialisation and the UI are all
                    // skipped.
                    ChartplannerDatabaseLockHelper.ThrowIfDatabaseIsLocked();
                    DatabaseMigrator.Migrate();
                    Chartplanner.License.LicenseFactory.Manager.Initialize();
                    loggingFactory.Controller.CpLogger.Log($"License ShipId: {Chartplanner.License.LicenseFactory.Manager.CurrentLicense.ShipId}");
                    MigrateSettings();
                    loggingFactory.Controller.CpLogger.Log($"starting UI");
                    // Run blocks until the UI shuts down and returns the code passed to Shutdown.
                    // ExitCodeWhenRestartRequired turns into a relaunch below.
                    var app = new App();
                    app.Init();
                    app.DispatcherUnhandledException += Application_DispatcherUnhandledException;
                    var exitCode = app.Run();
                    loggingFactory.Controller.CpLogger.Log($"UI ended ({exitCode})");
                    applySquirrelUpdatesBeforeShutdown = exitCode == Defines.ExitCodeWhenRestartRequired;
                }
			}
			finally 
			{
				CleanupBeforeMainExit();
			}
				// Squirrel-installed copies restart through UpdateManager.RestartApp; otherwise
				// the executable is started again as a new process, in both cases after a
				// one-second wait.
				if (applySquirrelUpdatesBeforeShutdown)
				{
					if (IsSquirrelAware)
					{
						new LoggingFactory().Controller.CpLogger.Log($"about to restart via Squirrel");
						Thread.Sleep(1000);
						UpdateManager.RestartApp();
					}
					else
					{
						string exeLocation = Assembly.GetExecutingAssembly().Location;
						new LoggingFactory().Controller.CpLogger.Log($"about to restart '{exeLocation}' without Squirrel");
						Thread.Sleep(1000);
						Process.Start(exeLocation);
					}
				}
			new LoggingFactory().Controller.CpLogger.Log($"main exit");
			return 0;
		}
		
		/// <summary>
		/// True when any argument equals the switch, ignoring case and position. Null or empty
		/// arrays give false.
		/// </summary>
		private static bool IsCommandLine(string[] args, string commandLine)
		{
			return args != null && args.Length > 0 && args.AsQueryable().Any(a => a.Equals(commandLine, StringComparison.InvariantCultureIgnoreCase));
		}
		
		private static void MigrateSettings()
		{
			var logger = new LoggingFactory().Controller.CpLogger;
			logger.Log($"CP-853 migrate settings");
			GlobalSettingsManager.Migrate();
		}
		
		/// <summary>
		/// Only when the switch is present, every first-chance exception, including ones later
		/// caught, is written to the Windows Application event log.
		/// </summary>
		private static void SetupOptionalFirstChanceExceptionLogger(string[] args)
		{
			if (args != null && args.Length > 0 && args.AsQueryable().Any(a => a.Equals(Defines.CommandLineParamLogFirstChanceExceptions, StringComparison.InvariantCultureIgnoreCase)))
			{
				AppDomain.CurrentDomain.FirstChanceException += CurrentDomain_FirstChanceException;
			}
		}
		
		/// <summary>
		/// Any error while writing the entry is swallowed, so the handler itself does not throw
		/// from inside the first-chance notification.
		/// </summary>
		private static void CurrentDomain_FirstChanceException(object sender, FirstChanceExceptionEventArgs e)
		{
			try
			{
				using (EventLog eventLog = new EventLog("Application"))
				{
					eventLog.Source = "Application";
					eventLog.WriteEntry("Chartplanner First Chance Exception: " + Helper.Net.ExceptionExtention.ExceptionToString(e.Exception), EventLogEntryType.Information, 666, 1);
				}
			}
			catch (Exception ex)
			{ }
		}

		private static void SetupGlobalUnhandledExceptionHandler()
		{
			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
		}

		/// <summary>
		/// Logs the exception unless it is a DataPathException, then shows its message. Each step
		/// swallows its own failure.
		/// </summary>
		private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			var ex = (Exception) e.ExceptionObject;
			if (!(ex is DataPathException))
			{
				try {
					new LoggingFactory().Controller.CpLogger.Log("CurrentDomain_UnhandledException: " + Helper.Net.ExceptionExtention.ExceptionToString(ex));
				}
				catch (Exception ex2)
				{ }
			}
			try 
			{
				MessageBox.Show(ex.Message ?? "", "An error occurred. Chartplanner cannot continue.",
				MessageBoxButton.OK, MessageBoxImage.Error);
			}
			catch
			{
				// ignored
			}
		}

		/// <summary>
		/// Marking the exception handled stops WPF from rethrowing it. The app is then shut down
		/// with a dedicated exit code, which Run in Main returns.
		/// </summary>
		private static void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			new UserInteractionFactory().Error.Show(e.Exception);
			e.Handled = true;
			new LoggingFactory().Controller.CpLogger.Log($"Shutdown from Application_DispatcherUnhandledException");
			var app = Application.Current;
			if (app != null)
			{
				var dispatcher = app.Dispatcher;
				if (dispatcher != null)
				{
					app.Shutdown(Defines.ExitCodeWhenDispatcherUnhandledException);
					return;
				}
			}

			new LoggingFactory().Controller.CpLogger.Log("Application_DispatcherUnhandledException: Application.Current not set");
		}

		/// <summary>
		/// Releases the SDK objects and the single-instance registration. Exceptions are logged
		/// rather than rethrown, because an exception thrown from Main's finally would replace one
		/// already propagating.
		/// </summary>
		private static void CleanupBeforeMainExit()
		{
			try
			{
				new LoggingFactory().Controller.CpLogger.Log($"CP-853 CleanupBeforeShutdown");
				var sdk = new Chartplanner.ExternalSoftware.AdpSdkManager.AdpSdkHelper();
				sdk.ReleaseSdkObjects();
				Helper.Utils.Common.SingleInstanceCoordinator.Singleton.Cleanup();
			}
			catch (Exception ex)
			{
				new LoggingFactory().Controller.CpLogger.Log("CP-853 CleanupBeforeShutdown exception: " + Helper.Net.ExceptionExtention.ExceptionToString(ex));
			}
			finally
			{ 
				new LoggingFactory().Controller.CpLogger.Log($"CP-853 CleanupBeforeShutdown done");
			}
		}

		/// <summary>
		/// Returns true when Squirrel accepted this as an installed app, and false when the error
		/// message contains 'not a Squirrel-installed app'; other exceptions propagate out of Main.
		/// The out flag becomes true only through the install, update, obsolete or uninstall
		/// callbacks, because onFirstRun only logs.
		/// </summary>
		private static bool HandleSetupEvents(out bool exitSoonBecauseOfSquirrelEvent)
		{
			exitSoonBecauseOfSquirrelEvent = false;
			bool squirrelWantsExitAsSoonYouAreFinished = false;
			try
			{
				// The manager is used only inside the callbacks, to create or remove this
				// executable's shortcut.
				using (UpdateManager mgr = new UpdateManager(String.Empty))
				{
					SquirrelAwareApp.HandleEvents(onInitialInstall: v =>
					{
						LogSetupEvent($"onInitialInstall v={v} begins");
						mgr.CreateShortcutForThisExe();
						squirrelWantsExitAsSoonYouAreFinished = true;
						LogSetupEvent($"onInitialInstall v={v} ended");
					}, onAppUpdate: v =>
					{
						LogSetupEvent($"onAppUpdate v={v} begins");
						mgr.CreateShortcutForThisExe();
						squirrelWantsExitAsSoonYouAreFinished = true;
						LogSetupEvent($"onAppUpdate v={v} ended");
					}, onAppObsoleted: v =>
					{
						LogSetupEvent($"onAppObsoleted v={v} begins");
						squirrelWantsExitAsSoonYouAreFinished = true;
						LogSetupEvent($"onAppObsoleted v={v} ended");
					}, onAppUninstall: v =>
					{
						LogSetupEvent($"onAppUninstall v={v} begins");
						mgr.RemoveShortcutForThisExe();
						squirrelWantsExitAsSoonYouAreFinished = true;
						LogSetupEvent($"onAppUninstall v={v} ended");
					}, onFirstRun: () =>
					{
						LogSetupEvent($"onFirstRun begins");
						LogSetupEvent($"onFirstRun ended");
					});
				}

				// Copied only after HandleEvents returns, so it reflects whichever callback ran.
				exitSoonBecauseOfSquirrelEvent = squirrelWantsExitAsSoonYouAreFinished;
				return true;
			}
			catch (Exception ex) when (ex.Message.Contains("not a Squirrel-installed app"))
			{
				LogSetupEvent("not a Squirrel-installed app: " + ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Appends one line per call to a file in the temp folder, prefixed with the UTC time in an
		/// ISO-style format.
		/// </summary>
		private static void LogSetupEvent(string message)
		{
			string tempFolder = new TempPathController().GetTempPath();
			File.AppendAllText(Path.Combine(tempFolder, "ChartplannerInstall.log"), DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ") + " " + message + Environment.NewLine);
		}

		/// <summary>
		/// Removes the .cplf file-type key and registers the five extensions the planner opens.
		/// This runs on every interactive start that is not applying updates.
		/// </summary>
		private static void HandleFileExtensionRegistrations()
		{
			RegisteryManager.DeleteFileTypeRegisteryKeyIfExists(".cplf");
			RegisteryManager.AddFileTypeKeys(new[] { ".cpupdate", ".dof", ".ntm", ".ncp", ".pmt" });
		}

		/// <summary>
		/// True only for exactly one argument that, in lower case, ends with .ntm or .cpupdate or
		/// contains .ntm.0. For example, 'Route.NTM' and 'x.ntm.01' qualify, while two arguments
		/// never do.
		/// </summary>
		private static bool WeHaveWorkForThePrimaryInstance(IList<string> args)
		{
			if (args.Count != 1)
			{
				return false;
			}
			var file = args[0];
			return file.ToLower().EndsWith(".ntm") || file.ToLower().Contains(".ntm.0") || file.ToLower().EndsWith(".cpupdate");
		}
	}
}
