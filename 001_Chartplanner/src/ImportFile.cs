/*
 * Hands one opened file to a matching processor. It logs the request, ignores paths that no longer
 * exist, and asks a factory built from the main model, map control and folio grid for a processor
 * chosen by the path. When one is found it handles the file; otherwise the path goes either to an
 * unsupported-file error or to temp-file cleanup.
 */
using System;
using System.IO;
using System.Windows.Controls;
using Chartplanner.Manager;
using Chartplanner.Manager.FileManager.FileProcessors;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Model;
using Chartplanner.Storage;
using ChartplannerMapping;

namespace Chartplanner
{
  internal class ImportFile : IDisposable
  {
    private IMainModel _mainModel;
    private IMappingControl _mappingControl;
    private DataGrid _WorkingFolioGrid;

    public ImportFile(IMainModel mainModel, IMappingControl mappingControl, DataGrid workingFolioGrid)
    {
      _mainModel = mainModel;
      _mappingControl = mappingControl;
      _WorkingFolioGrid = workingFolioGrid;
    }

    /// <summary>
    /// Only drops the references to the model, map control and grid; a later StartProcessingFile
    /// call would hand nulls to the processor factory.
    /// </summary>
    public void Dispose()
    {
      _mainModel = null;
      _WorkingFolioGrid = null;
      _mappingControl = null;
    }

    public void StartProcessingFile( string path )
    {
      new LoggingFactory().Controller.CpLogger.Log("StartProcessingFile: " + path);

      if (!System.IO.File.Exists(path))
      {
        new LoggingFactory().Controller.CpLogger.Log("Ignoring file because it does not exist: " + path);
        return;
      }

      FileProcessorFactory fileProcessorFactory = new FileProcessorFactory(_mainModel, _mappingControl, _WorkingFolioGrid);
      IFileProcessor fileProcessor = fileProcessorFactory.GetFileProcessor(path);

      // no file processor
      if (fileProcessor == null)
      {
        if (Path.GetExtension(path) == null)
        {
          new Chartplanner.Manager.UserInteractionFactory().Error.Show("Unsupported file", "Unsupported file extension", Environment.StackTrace);
        }
        else
        {
          new TempPathFactory().TempPathController.DeleteFileIfItIsAChartplannerTempFile(path);
        }
      }
      else
      {
        fileProcessor.ProcessFile(path);
      }
    }
  }
}
