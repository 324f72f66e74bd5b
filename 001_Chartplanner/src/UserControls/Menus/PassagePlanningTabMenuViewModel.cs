/*
 * Backs the passage planning menu. Its commands import or export a route file and export the
 * current route's plan to Excel or PDF. Both plan exports go through ExportAs, which gets a path
 * from a save dialog, builds a PassagePlanningManager on the current route, runs the given export
 * and opens the written file. CanExportPassagePlanning is raised again each time the route change
 * monitor reports a change.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;
using Chartplanner.Manager;
using Chartplanner.Manager.FileManager.RouteFileManager;
using Chartplanner.Manager.PassagePlanning;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Model;
using Chartplanner.Utils.IO;
using Chartplanner.WpfUtils;

namespace Chartplanner.UserControls.Menus
{
    internal class PassagePlanningTabMenuViewModel : ObservableBase
    {
        private readonly IMainModel _mainModel;

        public PassagePlanningTabMenuViewModel()
        {
            _mainModel = new MainModelFactory().MainModel;
            _mainModel.RouteChangeMonitor.RouteChanged += OnRouteChanged;
        }

        /// <summary>
        /// Each read of a command property returns a new RelayCommand.
        /// </summary>
        public ICommand ImportRouteFileCommand => new RelayCommand(_ => new RouteFactory().Controllers.ImportRoute.Import(false));

        public ICommand ExportRouteCommand => new RelayCommand(_ => new RouteFactory().Controllers.ExportRoute.Export());

        public ICommand ExportAsExcelCommand => new RelayCommand(_ => ExportAsExcel());

        public ICommand ExportAsPdfCommand => new RelayCommand(_ => ExportAsPdf());

        /// <summary>
        /// An empty route gives false, which the view can use to disable the plan exports.
        /// </summary>
        public bool CanExportPassagePlanning => _mainModel.Route.Waypoints.Count > 0;

        public void ExportAsExcel()
        {
            ExportAs(".xlsx", "Excel file (.xlsx)|*.xlsx", (passagePlanningManager, filePath) => passagePlanningManager.ExportToExcel(filePath));
        }

        public void ExportAsPdf()
        {
            // The PDF export asks for the voyage number before the save dialog; cancelling returns
            // before any file is chosen.
            TextInputResult result = new UserInteractionFactory().GetTextInput.GetInput("Voyage Number", "Please enter your voyage number:");
            if (!result.Confirmed)
                return;

            // The lambda captures result, so the entered voyage number reaches ExportToPdf once a
            // path is chosen.
            ExportAs(".pdf", "PDF file (.pdf)|*.pdf", (passagePlanningManager, filePath) => passagePlanningManager.ExportToPdf(filePath, result.Value));
        }

        private void ExportAs(string extension, string filter, Action<PassagePlanningManager, string> exportAction)
        {
            var request = new SaveFileDialogRequest
            {
                DefaultExt = extension,
                FileName = "PassagePlanning" + extension,
                Filter = filter
            };

            SaveFileDialogResponse response = new IoFactory().Controller.SaveFileDialogCtrl.SaveFileDialog(request);
            // When the dialog is cancelled or fails, nothing is exported and no error is shown.
            if (response.RunSuccessful)
            {
                try
                {
                    // The manager is built after the path is chosen, from the route as it stands
                    // at that moment.
                    var passagePlanningManager = new PassagePlanningManager(_mainModel.Route);

                    exportAction(passagePlanningManager, response.ChoosenFileName);

                    // The file is opened only if it exists, so an export that wrote nothing does
                    // not try to open a missing path.
                    if (File.Exists(response.ChoosenFileName))
                    {
                        Process.Start(response.ChoosenFileName);
                    }
                }
                catch (Exception e)
                {
                    // Any exception from building the manager, exporting or opening the file is
                    // shown to the user and not rethrown.
                    new UserInteractionFactory().Error.Show(e);
                }
            }
        }

        private void OnRouteChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(CanExportPassagePlanning));
        }
    }
}
