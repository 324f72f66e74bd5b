/*
 * Installs ENCX permits and chart transmittals into the SENC folder under the storage root through
 * ManageENC.Manager. Each install builds a fresh manager and makes sure the folder is a valid SENC
 * folder, creating it otherwise. It then wires handlers that log progress and turn messages
 * starting with "There was a problem" into exceptions, and runs the install. Problems collected
 * during the install call are thrown afterwards. PermitsInstalled or EncsInstalled is raised only
 * when nothing was collected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Chartplanner.EncViewer.Exceptions;
using Chartplanner.License.Model;
using Chartplanner.Manager.DatasetDownloaderManager;
using Chartplanner.Manager.Logmanager;
using ManageENC;

namespace Chartplanner.EncViewer
{
  internal class SencManager : ISencManager
  {
    private readonly ICpLogger            _logger;

    public event EventHandler<EventArgs>  PermitsInstalled;
    public event EventHandler<EventArgs>  EncsInstalled;

    private static readonly string _sencFolder = Path.Combine(Storage.IO.StorageRootPath, "SENC");

    public SencManager()
    {
      _logger = new LoggingFactory().Controller.CpLogger;
    }
    
    public void EnsureSencFolderExists()
    {
      // The public check requires a valid license before touching the folder. The private overload
      // below skips this check because it is used by installs.
      if (!EncViewerLibrary.HasValidLicense())
      {
        throw new EncViewerNotLicensedException();
      }

      EnsureSencFolderExists(new ManageENC.Manager());
    }

    /// <summary>
    /// Installs the permit of this viewer (the entry named by the licence's permit name) from a
    /// downloaded permit zip into the SENC folder; problems reported by ManageENC are thrown
    /// together once the install has finished.
    /// </summary>
    public void InstallPermit(string permitZipPath)
    {
      var exceptions = new List<Exception>();
      // A Guid-named folder keeps concurrent or repeated extractions apart. The finally block
      // removes it even when extraction, permit lookup or install throws.
      var extractFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
      try
      {
        System.IO.Compression.ZipFile.ExtractToDirectory(permitZipPath, extractFolder);
        var permitName = GetPermitName();
        // Matching ignores extension and case, so with permit name "permit" a file "PERMIT.TXT" in
        // any subfolder matches. First throws InvalidOperationException when no file matches.
        var permitFile = Directory.GetFiles(extractFolder, "*", SearchOption.AllDirectories)
          .First(f => Path.GetFileNameWithoutExtension(f).Equals(permitName, StringComparison.OrdinalIgnoreCase));

        var encManager = GetEncManager();
        // The lambda captures this call's list, so problems reported by this manager land only in
        // this install's results.
        encManager.Message += info => OnInstallPermitMessage(info, exceptions);
        encManager.Progress += OnInstallPermitProgress;
        encManager.Finished += OnInstallPermitFinished;
        encManager.InstallPermit(permitFile);
      }
      finally
      {
        if (Directory.Exists(extractFolder))
        {
          Directory.Delete(extractFolder, true);
        }
      }

      // Runs after the temp folder is deleted. When it throws, PermitsInstalled is not raised.
      ThrowIfProblems(exceptions);
      PermitsInstalled?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Installs the charts of a completed dataset into the SENC folder, reporting the overall
    /// progress to the dataset manager's progress reader.
    /// </summary>
    public void InstallEncs(string dataset, DatasetManagerFactory datasetManagerFactory)
    {
      var exceptions = new List<Exception>();
      var encManager = GetEncManager();
      encManager.Message += info => OnInstallEncsMessage(info, exceptions);
      // The lambda captures the factory so each progress report can also update the dataset
      // progress reader.
      encManager.Progress += (progress, overall, description) => OnInstallEncsProgress(datasetManagerFactory, progress, overall, description);
      encManager.Finished += OnInstallEncsFinished;
      // The transmittal is installed from the dataset's completed-download directory.
      encManager.InstallTransmittal(datasetManagerFactory.Functions.GetPathTo.CompletedDatasetDirectory(dataset));

      ThrowIfProblems(exceptions);
      EncsInstalled?.Invoke(this, EventArgs.Empty);
    }

    private static void ThrowIfProblems(List<Exception> exceptions)
    {
      // A single problem is rethrown as itself, several are wrapped in an AggregateException, and
      // an empty list returns normally.
      if (exceptions.Count == 1)
      {
        throw exceptions[0];
      }

      if (exceptions.Count > 1)
      {
        throw new AggregateException(exceptions);
      }
    }

    private void OnInstallPermitMessage(string info, List<Exception> exceptions)
    {
      // Only messages beginning with this exact text count as failures. Every other message is
      // just logged.
      if (info.StartsWith("There was a problem"))
      {
        exceptions.Add(new EncViewerInstallPermitException(info));
      }
      else
      {
        _logger.Log("ENCX InstallPermit() reported message: " + info);
      }
    }

    private void OnInstallPermitProgress(int progress, int overall, string description)
    {
      _logger.Log($"ENCX InstallPermit() reported progress: {progress}%; overall: {overall}%; description: {description}");
    }

    private void OnInstallPermitFinished()
    {
      _logger.Log("ENCX InstallPermit() finished");
    }

    private void OnInstallEncsMessage(string info, List<Exception> exceptions)
    {
      if (info.StartsWith("There was a problem"))
      {
        exceptions.Add(new EncViewerInstallEncException(info));
      }
      else
      {
        _logger.Log("ENCX InstallTransmittal() reported message: " + info);
      }
    }

    private void OnInstallEncsProgress(DatasetManagerFactory datasetManagerFactory, int progress, int overall, string description)
    {
      _logger.Log($"ENCX InstallTransmittal() reported progress: {progress}%; overall: {overall}%; description: {description}");
      // Forwards the overall percentage rather than the per-step one, so the reader shows progress
      // across the whole install.
      datasetManagerFactory.ProgressReporter.SetPercentageCompleted(overall);
    }

    private void OnInstallEncsFinished()
    {
      _logger.Log("ENCX InstallTransmittal() finished");
    }

    private ManageENC.Manager GetEncManager()
    {
      var encManager = new ManageENC.Manager();
      EnsureSencFolderExists(encManager);
      // The folder is validated or created before the manager is pointed at it.
      encManager.SencFolder = _sencFolder;
      return encManager;
    }

    private static void EnsureSencFolderExists(ManageENC.Manager encManager)
    {
      if (!encManager.IsValidSencFolder(_sencFolder))
      {
        encManager.CreateSencFolder(_sencFolder);
      }
    }

    private string GetPermitName()
    {
      var dongleContent = EncViewerLibrary.DongleContent;
      // The dongle file's text is compared exactly against each license entry. Single throws
      // unless exactly one ENC viewer license carries that content.
      return License.LicenseFactory.Manager.CurrentLicense.EncViewerLicenses.Single(evl => evl.DongleContent == dongleContent).PermitName;
    }
  }
}
