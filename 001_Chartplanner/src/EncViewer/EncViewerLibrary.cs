/*
 * Holds process-wide ENCX objects that are each created on first use: a Library built from the
 * dongle file under the storage root, an S57Manager that opens the SENC folder through that
 * library, an S57Draw attached to that manager, and a SencManager. Asking for the draw object
 * creates the manager first. Creating the manager first ensures the SENC folder, which requires
 * HasValidLicense to be true. The license result is cached and cleared five minutes later by a
 * one-shot timer. The dongle and settings file paths are derived from the storage root.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using Chartplanner.EncViewer.Exceptions;
using Chartplanner.License.Model;
using Chartplanner.Manager.Logmanager;
using ENCX;
using ManageENC;

namespace Chartplanner.EncViewer
{
  internal static class EncViewerLibrary
  {
    private static Library           _library;
    private static S57Draw           _s57Draw;
    private static S57Manager        _s57Manager;
    private static ISencManager      _sencManager;
    private static bool?             _hasValidLicense;
    
    public static string             Version => GetInstance().Version;
    /// <summary>
    /// Each read constructs a new S57Draw as a probe, so the result is never cached. A COMException
    /// or FileNotFoundException from that constructor means not installed.
    /// </summary>
    public static bool               IsEncxDllInstalled
    {
      get
      {
        try
        {
          // Check if ENCX is installed.
          _ = new S57Draw();
          return true;
        }
        catch (COMException)
        {
          return false;
        }
        catch (FileNotFoundException)
        {
          return false;
        }
      }
    }
    public static string             InstallationId => GetInstance().DFSInstallationId;
    public static string             DongleContent => File.ReadAllText(DongleFilePath);
    public static string             DongleFilePath => Path.Combine(Storage.IO.StorageRootPath, "EncxLicense.bin");
    public static string             SettingsXmlFilePath => Path.Combine(Storage.IO.StorageRootPath, @"settings\EncViewerSettings.xml");

    /// <summary>
    /// Returns whether neccesary DLL is installed, with proper license and voyage planning is enabled in the CP license.
    /// Returns value of cached result.
    /// </summary>
    public static bool HasValidLicense()
    {
      if (_hasValidLicense != null)
      {
        return _hasValidLicense.Value;
      }
      
      // Because && short-circuits, the Library is not constructed and the DFS file is not checked
      // when the DLL is missing or voyage planning is disabled.
      _hasValidLicense = IsEncxDllInstalled && License.LicenseFactory.Manager.CurrentLicense.IsVoyagePlanningEnabled && GetInstance().ValidDFSFile;
      // Each cache miss starts its own timer. The timer fires once, clears the cache and stops, so
      // the next call re-evaluates the license. A DispatcherTimer ticks on the dispatcher of the
      // thread that created it.
      var dispatcherTimer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 5, 0) };
      dispatcherTimer.Tick += (sender, e) =>
      {
        InvalidateLicenseCache();
        dispatcherTimer.Stop();
      };
      dispatcherTimer.Start();

      return _hasValidLicense.Value;
    }

    public static S57Draw GetS57Draw()
    {
      if (_s57Draw == null)
      {
        InitializeS57Draw();
      }

      return _s57Draw;
    }

    public static S57Manager GetS57Manager()
    {
      if (_s57Manager == null)
      {
        InitializeS57Manager();
      }

      return _s57Manager;
    }

    public static void InvalidateLicenseCache()
    {
      _hasValidLicense = null;
    }

    public static ISencManager GetSencManager()
    {
      if (_sencManager == null)
      {
        _sencManager = new SencManager();
      }

      return _sencManager;
    }

    private static void InitializeS57Draw()
    {
      _s57Draw = new S57Draw();
      // GetS57Manager may construct the manager here, including its license check, so a missing
      // license surfaces when the draw object is first requested.
      _s57Draw.SetManager(GetS57Manager());
    }

    private static void InitializeS57Manager()
    {
      // Throws EncViewerNotLicensedException when the license check fails. _s57Manager then stays
      // null, and the next call tries again.
      GetSencManager().EnsureSencFolderExists();

      var initData = new S57ManagerInitialisationData
      {
        ReadOnly = false,
        SencPath = Path.Combine(Storage.IO.StorageRootPath, "SENC")
      };

      _s57Manager = new S57Manager();
      // The same Library instance is passed to the manager, and SencPath matches the folder
      // SencManager creates.
      _s57Manager.OpenSenc2(GetInstance(), initData);
    }

    private static Library GetInstance()
    {
      if (_library == null)
      {
        _library = new Library();
        _library.Construct(string.Empty, DongleFilePath);
      }

      return _library;
    }
  }
}
