/*
 * Brings up the WPF user interface after Program.Main has prepared storage, database and license.
 * Init sets the element language to the current culture and loads the XAML resources. The Startup
 * handler then shows a splash screen, builds and shows the main window, and starts
 * InitializeNtmTab on a background worker. A first command-line argument is opened as a file
 * unless it is the first-chance-logging switch or a license file. Only the primary instance
 * registers HandleCommandLineArguments with the single-instance coordinator, so later launches can
 * pass a file to the window that is already open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Chartplanner.Manager;
using Chartplanner.Manager.DatabaseManager;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Windows;

namespace Chartplanner
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		/// <summary>
		/// Must run once, before Run. The language override has to be in place before any element
		/// is created, otherwise WPF formats bound dates and numbers as en-US instead of the user's
		/// culture. Overriding metadata twice for the same type throws, so Init cannot be called a
		/// second time.
		/// </summary>
		public void Init()
		{
			new LoggingFactory().Controller.CpLogger.Log($"CP-853 App.Init");
			FrameworkElement.LanguageProperty.OverrideMetadata(
                             typeof(FrameworkElement),
				new FrameworkPropertyMetadata(
					System.Windows.Markup.XmlLanguage.GetLanguage(
						System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)));
			new LoggingFactory().Controller.CpLogger.Log($"CP-853 App.Init InitializeComponent");
			InitializeComponent();
			new LoggingFactory().Controller.CpLogger.Log($"CP-853 App.Init done");
		}
		
		/// <summary>
		/// Any exception in this sequence is logged, shown to the user and ends the application
		/// with the startup exit code. The finally block closes the splash screen.
		/// </summary>
		private void Application_Startup(object sender, StartupEventArgs e)
		{
			WindowSplashScreen splashScreen = null;
			try
			{
				new LoggingFactory().Controller.CpLogger.Log($"CP-853 WindowSplashScreen");
				splashScreen = new WindowSplashScreen();
				splashScreen.Show();
	
				new LoggingFactory().Controller.CpLogger.Log($"CP-853 App OnStartup");
				// Relative paths used later resolve against the executable's folder rather than
				// the folder the program was launched from.
				Directory.SetCurrentDirectory(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));

				// TURN PROGRAM RUNNING MOUSE POINTER ON
				Mouse.OverrideCursor = Cursors.AppStarting;

				// The value is discarded; the property is read only so that its getter runs here,
				// while the busy cursor shows and before the main window is built.
				_ = DatabaseConnectionManager.Entities;

				new LoggingFactory().Controller.CpLogger.Log($"CP-853 mainwindow");
                var mainWindow = new MainWindow();

				// TURN PROGRAM RUNNING MOUSE POINTER OFF
				Mouse.OverrideCursor = null;

				new LoggingFactory().Controller.CpLogger.Log($"CP-853 mainwindow show");
                mainWindow.Show();

				new LoggingFactory().Controller.CpLogger.Log($"CP-853 mainwindow show done");

				new LoggingFactory().Controller.CpLogger.Log($"CP-853 assign mainwindow");
				// HandleCommandLineArguments reads this MainWindow and throws while it is not set.
				Current.MainWindow = mainWindow;
                // BackgroundWorker runs InitializeNtmTab on a thread-pool thread, so startup
                // continues without waiting for it.
                var worker = new BackgroundWorker();
                worker.DoWork += mainWindow.InitializeNtmTab;
                worker.RunWorkerAsync();
                

				// Only the first argument is considered, and the first-chance-logging switch is
				// skipped by a case-insensitive comparison.
				if (e.Args.Length > 0 && !e.Args[0].Equals(Defines.CommandLineParamLogFirstChanceExceptions, StringComparison.InvariantCultureIgnoreCase))
				{
					var fileToOpen = e.Args[0];
					
					// A license file is only logged. The comparison ignores case, so 'KEY.CPLF' is
					// skipped too.
					if (Path.GetExtension(fileToOpen).ToLowerInvariant() == ".cplf".ToLowerInvariant())
					{
						new LoggingFactory().Controller.CpLogger.Log($"Ignoring this arg because it is a Chartplanner license file: '{fileToOpen}'");
					}
					else
					{
						// If the window has no ImportFileManager, the file is not opened and
						// nothing is reported.
						mainWindow.ImportFileManager?.OpenFile(fileToOpen);
					}
				}

				ApplicationDebugMode.DebugMode = DebugMode.InDebug;
				
				Helper.Utils.Common.SingleInstanceCoordinator instanceCoordinator = Helper.Utils.Common.SingleInstanceCoordinator.Singleton;
				// Registration comes last, so by the time the callback can be handed work, the
				// main window already exists and is assigned.
				if (instanceCoordinator.IsPrimaryInstance())
				{
					instanceCoordinator.RegisterReadyForWork(HandleCommandLineArguments);
				}
			}
			catch (Exception ex)
			{
				new LoggingFactory().Controller.CpLogger.Log($"CP-853 exception in OnStartup: " + Helper.Net.ExceptionExtention.ExceptionToString(ex));
				new UserInteractionFactory().Error.Show(ex);
				Current.Shutdown(Defines.ExitCodeWhenExceptionInAppStartup);
			}
			finally
			{
				new LoggingFactory().Controller.CpLogger.Log($"CP-853 closing splashscreen");
				splashScreen.Close();
			}
		}

		/// <summary>
		/// Callback for arguments from a secondary instance. It throws if Application.MainWindow is
		/// not a MainWindow, and logs and ignores null or empty lists. Only args[0] is opened, so
		/// ['a.ntm','b.ntm'] opens a.ntm alone.
		/// </summary>
		public void HandleCommandLineArguments(IList<string> args)
		{
			var mainWin = MainWindow as MainWindow;
			if (mainWin == null)
			{
				throw new Exception("Not ready from work from secondary instance");
			}
				
			if (args == null || args.Count == 0)
			{
				new LoggingFactory().Controller.CpLogger.Log($"Ignoring empty args from secondary instance");
				return;
			}

			var fileToOpen = args[0];
			new LoggingFactory().Controller.CpLogger.Log($"Opening file for secondary instance (file='{fileToOpen}')");
			mainWin.ImportFileManager?.OpenFile(fileToOpen);
		}
	}
}
