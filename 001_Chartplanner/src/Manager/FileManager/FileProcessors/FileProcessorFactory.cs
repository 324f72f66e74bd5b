/*
 * Maps an opened or dropped file path to the processor that handles it, giving each processor only
 * the main model, map control or working folio grid it needs. Two name-based checks run before the
 * extension switch. An unrecognised extension yields null, so callers must test the result before
 * calling ProcessFile.
 */
using Chartplanner.Manager.FileManager.FileProcessors;
using Chartplanner.Manager.FileManager.RouteFileManager;
using Chartplanner.Model;
using ChartplannerMapping;
using System.IO;
using System.Windows.Controls;

namespace Chartplanner.Manager.FileManager.FileProcessors
{

    class FileProcessorFactory
    {
        readonly IMainModel _mainModel;
        readonly IMappingControl _mappingControl;
        readonly DataGrid _workingFolioGrid;

        public FileProcessorFactory(IMainModel mainModel,
            IMappingControl mappingControl,
            DataGrid workingFolioGrid)
        {
            _mainModel = mainModel;
            _mappingControl = mappingControl;
            _workingFolioGrid = workingFolioGrid;
        }

        public IFileProcessor GetFileProcessor(string path)
        {
            // Tested on the whole path before the extension switch, so a file named permit.txt
            // goes to the permit processor instead of TxtFileProcessor; because this is a
            // substring match, it also fires when a folder name contains it.
            if (path.ToUpper().Contains("PERMIT.TXT"))
                return new PmtFileProcessor(_mainModel, _workingFolioGrid);

            // Catches names such as notices.ntm.001, whose extension is .001 and would otherwise
            // fall through to null.
            if (path.ToLower().Contains(".ntm.0"))
                return new NtmFileProcessor();

            switch (Path.GetExtension(path).ToLower())
            {
                case ".dof":
                case ".dof_":
                    return new DofFileProcessor(_mainModel, _mappingControl);
                case ".ord":
                    return new OrdFileProcessor(_mainModel, _mappingControl);
                case ".pmt":
                    return new PmtFileProcessor(_mainModel, _workingFolioGrid);
                case ".ncp":
                    return new NcpFileProcessor(_mainModel);
                case ".cpupdate":
                    return new CpUpdateFileProcessor();
                case ".kml":
                case ".kmz":
                    return new KmlFileProcessor(_mappingControl);
                case ".txt":
                    return new TxtFileProcessor(_mainModel);
                case ".ntm":
                    return new NtmFileProcessor();
                case ".xml":
                    return new XmlFileProcessor(_mainModel, _workingFolioGrid);
				case ".cplf":
					return new CpLicenseFileProcessor();
				case ".rtz":
                case ".rou":
                case ".rt3":
                case ".rtu":
                case ".rtx":
                case ".csv":
                case ".bod":
                    return new ImportRoute();

                default: return null;
            }


        }
    }
}
