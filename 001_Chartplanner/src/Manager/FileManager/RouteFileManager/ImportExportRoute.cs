/*
 * Exports the main window's current route in a format picked in a save dialog. Imports a route
 * from a file picked in an open dialog or passed in as a path. Export maps the dialog's one-based
 * filter index to a specific exporter, while import passes only the file name on to
 * RouteImportExport.Routes.Import. A successful import replaces the main model's route and can
 * switch the main window to its charts tab. Both paths show a wait cursor and clear it in a
 * finally block.
 */
using Chartplanner.Manager.FileManager.FileProcessors;
using Chartplanner.Manager.RouteImportExport;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Model;
using Chartplanner.Utils.IO;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Chartplanner.Manager.FileManager.RouteFileManager
{
    class ExportRoute : IExportRoute
    {
        public void Export()
        {
            // The eleven filter entries are numbered from 1 in this order, and the switch below
            // depends on that numbering. Inserting or reordering an entry means renumbering the
            // cases.
            var request = new SaveFileDialogRequest
            {
                Filter =
                    "RTZ version 1.2 (*.rtz)|*.rtz" +
                    "|RTZ version 1.1 (*.rtz)|*.rtz" +
                    "|RTZ version 1.0 (*.rtz)|*.rtz" +
                    "|Admiralty e-Navigator (*.rtx)|*.rtx" +
                    "|Furuno (*.txt)|*.txt" +
                    "|Maris ECDIS v3 (*.rou)|*.rou" +
                    "|Maris ECDIS v4 (*.rtu)|*.rtu" +
                    "|Transas Navi-Sailor (*.rt3)|*.rt3" +
                    "|Microsoft Office Excel-worksheet (*.xml)|*.xml" +
                    "|Tab-separated values (*.tsv)|*.tsv" +
                    "|BOD (*.bod)|*.bod",
                FilterIndex = 1,
                RestoreDirectory = true,
                FileName = ""
            };
            var response = new IoFactory().Controller.SaveFileDialogCtrl.SaveFileDialog(request);

            // A cancelled dialog exports nothing.
            if (!response.RunSuccessful)
            {
                return;
            }
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // The route comes from the main window's DataContext, which must be an IMainModel
                // or the cast throws.
                var route = ((IMainModel) Application.Current.MainWindow.DataContext).Route;
                var fileName = response.ChoosenFileName;

                // An index outside 1 to 11 matches no case, so nothing is written. Exporter
                // exceptions are not caught here; they reach the caller after the cursor is reset.
                switch (response.FilterIndex)
                {
                    case 1:
                        RouteImportExport.Routes.Rtz_V1_2.Export(route, fileName);
                        break;
                    case 2:
                        RouteImportExport.Routes.Rtz_V1_1.Export(route, fileName);
                        break;
                    case 3:
                        RouteImportExport.Routes.Rtz_V1_0.Export(route, fileName);
                        break;
                    case 4:
                        RouteImportExport.Routes.AdmiraltyENavigator.Export(route, fileName);
                        break;
                    case 5:
                        RouteImportExport.Routes.Furuno.Export(route, fileName);
                        break;
                    case 6:
                        RouteImportExport.Routes.MarisECDISv3.Export(route, fileName);
                        break;
                    case 7:
                        RouteImportExport.Routes.MarisECDISv4.Export(route, fileName);
                        break;
                    case 8:
                        RouteImportExport.Routes.TransasNaviSailor.Export(route, fileName);
                        break;
                    case 9:
                        RouteImportExport.Routes.ExcelXML.Export(route, fileName);
                        break;
                    case 10:
                        RouteImportExport.Routes.TSV.Export(route, fileName);
                        break;
                    case 11:
                        RouteImportExport.Routes.BOD.Export(route, fileName);
                        break;
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
    }

    class ImportRoute : IImportRoute, IFileProcessor
    {
        public void Import(bool navigateToChartsTab = true)
        {
            string fileName;
            // Only the chosen file name is passed on. The selected filter index plays no part in
            // how the file is read.
            if (!new IoFactory().Controller.OpenFileDialogController.ShowDialog(
                    new Helper.Utils.OpenFileDialogRequest
                    {
                        Filter =
                            "Route files (*.rtz, *.rou, *.rt3, *.rtu, *.rtx, *.txt, *.csv, *.bod)|*.rtz;*.rou;*.rt3;*.rtu;*.rtx;*.txt;*.csv;*.bod" +
                            "|RTZ (*.rtz)|*.rtz" +
                            "|Admiralty e-Navigator (*.rtx)|*.rtx" +
                            "|Furuno (*.txt)|*.txt" +
                            "|Maris ECDIS (*.rou, *.rtu)|*.rou;*.rtu" +
                            "|Transas Navi-Sailor (*.rt3)|*.rt3" +
                            "|Jrc Route files (*.csv)|*.csv" +
                            "|BOD (*.bod)|*.bod" +
                            "|Kelvin Hughes Manta Route File (*.route)|*.route" +
                            "|All Files (*.*)|*.*"
                    }, out fileName))
            {
                return;
            }
            Import(fileName, navigateToChartsTab);
        }

        /// <summary>
        /// Files arriving this way always navigate to the charts tab, because the private overload
        /// defaults navigateToChartsTab to true.
        /// </summary>
        public void ProcessFile(string path)
        {
            Import(path);
        }

        private void Import(string fileName, bool navigateToChartsTab = true)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                var route = RouteImportExport.Routes.Import(fileName);
                // Routes.Import reports an unusable file with null. The user is told, and the
                // current route stays unchanged.
                if (route == null)
                {
                    // The cursor is reset before the message appears so it does not stay a wait
                    // cursor while the user reads it. The finally block resets it again.
                    Mouse.OverrideCursor = null;
                    new UserInteractionFactory().InformUser
                        .Inform(new InformUserRequest
                        {
                            Title = "Route file import",
                            Message = "Unable to import route file"
                        });
                    return;
                }

                ((IMainModel) Application.Current.MainWindow.DataContext).ChangeRoute(route);

                if (!navigateToChartsTab)
                {
                    return;
                }
                // If no MainWindow instance is open, the route is still changed but no tab switch
                // happens.
                var window = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();
                if (window != null)
                {
                    window.TabControlMain.SelectedValue = window.ChartsTab;
                }
            }
            catch (Exception ex)
            {
                // Any exception from reading or applying the route is reported to the user rather
                // than rethrown, unlike in Export.
                new UserInteractionFactory().Error.Show("Importing the route failed due to an error.", ex);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
    }
}
