/*
 * Queues file-open requests and feeds them one at a time to ImportFile through a 100 ms
 * DispatcherTimer on the UI thread. OpenFile moves a name to the end of the queue and starts the
 * timer. Each tick stops the timer, processes the head of the queue, and restarts the timer while
 * names remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Threading;
using Chartplanner.Manager.ApplicationManager;
using Chartplanner.Manager.CatalogManager;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Model;
using ChartplannerMapping;

namespace Chartplanner
{
  internal class ImportFileManager : IDisposable
  {
    private readonly IMainModel _mainModel;
    private readonly DispatcherTimer _fileOpenTimer = new DispatcherTimer();

    private ImportFile _importFile;
    private bool _processingFile;

    private List<string> OpenFileNames { get; } = new List<string>();

    public ImportFileManager(IMainModel mainModel, IMappingControl mappingControl, DataGrid workingFolioGrid)
    {
      _mainModel = mainModel;
      _importFile = new ImportFile(mainModel, mappingControl, workingFolioGrid);

      _fileOpenTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
      _fileOpenTimer.Tick += StartProcessingFile;
    }

    public void Dispose()
    {
      _fileOpenTimer.Stop();
      _fileOpenTimer.Tick -= StartProcessingFile;
      _importFile.Dispose();
      _importFile = null;
    }

    public void OpenFile(string filename)
    {
      new LoggingFactory().Controller.CpLogger.Log("OpenFile: " + filename);

      // Removing and re-adding moves a repeated name to the end, so the queue holds no duplicates.
      if (OpenFileNames.Contains(filename))
      {
        OpenFileNames.Remove(filename);
      }

      OpenFileNames.Add(filename);

      if (!_fileOpenTimer.IsEnabled)
      {
        _fileOpenTimer.Start();
      }
    }

    private void StartProcessingFile(object sender, EventArgs eventArgs)
    {
      new LoggingFactory().Controller.CpLogger.Log("StartProcessingFile");

      _fileOpenTimer.Stop();

      // ignore file? (because restart will take place for installing software update)
      if (RestartManager.Instance.IsRestartRequired)
      {
        // The queue is kept and the timer stays stopped, so these files wait until a later
        // OpenFile call restarts it.
        new LoggingFactory().Controller.CpLogger.Log("Ignoring files to open because restart is required (" + string.Join(", ", OpenFileNames) + ")");
        return;
      }

      // file cannot be processed at this time
      if (_processingFile || (FirstFileIsAnNtmOrDbUpdateFile() && (!_mainModel.NtmLoaded || CatalogUpdateFactory.UpdateIsRunningMarker)))
      {
        // Re-queuing moves the head to the back and restarts the timer, so the check repeats on
        // every tick until the condition clears.
        OpenFile(OpenFileNames.First());
        return;
      }

      // A tick that fires while this flag is set, e.g. after OpenFile restarts the timer, defers
      // instead of starting a second import.
      _processingFile = true;

      // take first filename and remove it from queue
      string filename = OpenFileNames.First();
      OpenFileNames.RemoveAt(0);

      // process file
      try
      {
        _importFile.StartProcessingFile(filename);
      }
      finally
      {
        _processingFile = false;

        if (OpenFileNames.Count > 0 && !_fileOpenTimer.IsEnabled)
        {
          _fileOpenTimer.Start();
        }
      }
    }

    private bool FirstFileIsAnNtmOrDbUpdateFile()
    {
      // A case-insensitive substring test on the whole path, so "ntm" anywhere, even in a folder
      // name, counts.
      return OpenFileNames.First().ToLower().Contains("ntm") || OpenFileNames.First().ToLower().Contains(".cpupdate");
    }
  }
}
