/*
 * Hands out the export controller through BaseFactory.ServeInstance and holds a settable Functions
 * factory, which is created when this factory is created.
 */
using Chartplanner.Helper.Utils;

namespace Chartplanner.Manager.EncDatasetExportManager
{
    internal class EncExportDatasetManagerFactory : BaseFactory
    {
        public IExportDatasetToEncPath ExportdatasetToEncPath =>
            ServeInstance<IExportDatasetToEncPath>(() => new Controller.ExportDatasetToEncPathController());


        public Functions Functions { get; set; } = new Functions();
    }
}
