/*
 * Handles .xml files in two passes. A file under 1 MiB whose text contains the permit-file root
 * tag is first read as a permit file, and the folio grid is re-sorted by expiry date as in
 * PmtFileProcessor. Every file, permit or not, is then opened by ChartCoFile, and afterwards
 * removed if it is a temporary copy.
 */
using Chartplanner.Manager.DofManager;
using Chartplanner.Manager.PermitFileManager;
using Chartplanner.Mapping;
using Chartplanner.Model;
using Chartplanner.Storage;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Chartplanner.Manager.FileManager.FileProcessors
{
    class XmlFileProcessor : IFileProcessor
    {
        readonly IMainModel _mainModel;
        readonly DataGrid _workingFolioGrid;

        public XmlFileProcessor(IMainModel mainModel, DataGrid workingFolioGrid)
        {
            _mainModel = mainModel;
            _workingFolioGrid = workingFolioGrid;
        }

        public void ProcessFile(string path)
        {
            // 1024 * 1024 = 1,048,576 bytes; larger files skip the permit check, so the whole text
            // is read into memory only for small files.
            if (new FileInfo(path).Length < 1024 * 1024) // File should not be larger than 1MB.
            {
                // The text is lower-cased before the search, so the tag matches in any letter
                // case.
                if(File.ReadAllText(path).ToLower().Contains("<ukhoenppermitfile>"))
                {
                    using (new VisualActionsSuspender())
                    {
                        new PermitFile().Read(path, _mainModel);
                    }
                    foreach (DataGridColumn col in _workingFolioGrid.Columns)
                    {
                        if ((col.Header is string) && (col.Header.ToString() == "Expire date"))
                        {
                            col.SortDirection = ListSortDirection.Ascending;
                            _workingFolioGrid.Items.SortDescriptions.Clear();
                            _workingFolioGrid.Items.SortDescriptions.Add(
                              new SortDescription("Permit.ExpireDate", ListSortDirection.Ascending));
                        }
                        else
                        {
                            col.SortDirection = null;
                        }
                    }
                }
            }
            Mouse.OverrideCursor = null;
            ChartCoFile.Open(path, _mainModel);
            new TempPathFactory().TempPathController.DeleteFileIfItIsAChartplannerTempFile(path);
        }
    }
}
