/*
 * Reads a permit file into the main model with visuals suspended, then sorts the working folio
 * grid by permit expiry date. It then removes the file if it is a temporary copy and shows the
 * charts tab.
 */
using Chartplanner.Manager.PermitFileManager;
using Chartplanner.Mapping;
using Chartplanner.Model;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Chartplanner.Manager.FileManager.FileProcessors
{
    class PmtFileProcessor : IFileProcessor
    {
        readonly IMainModel _mainModel;
        readonly DataGrid _workingFolioGrid;

        public PmtFileProcessor(IMainModel mainModel, DataGrid workingFolioGrid)
        {
            _mainModel = mainModel;
            _workingFolioGrid = workingFolioGrid;
        }

        public void ProcessFile(string path)
        {
            using (new VisualActionsSuspender())
            {
                new PermitFile().Read(path, _mainModel);
            }

            // The column headed "Expire date" gets the ascending arrow and the items are re-sorted
            // on Permit.ExpireDate, while every other column's arrow is cleared; if no header
            // matches, existing sort descriptions stay as they were.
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

            new Storage.TempPathFactory().TempPathController.DeleteFileIfItIsAChartplannerTempFile(path);

            var window = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();
            if (window != null)
                window.TabControlMain.SelectedValue = window.ChartsTab;

        }
    }
}
