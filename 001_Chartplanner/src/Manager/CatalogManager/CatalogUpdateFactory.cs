/*
 * Static access point for catalog update services: one shared flag, a validator holder and a
 * repository factory, all replaceable through their setters. RepositoryFactory builds a fresh
 * repository object on every property read, so a caller that needs one object across several calls
 * must keep the reference itself.
 */
using Chartplanner.Manager.CatalogManager.Repository;
using Chartplanner.Manager.CatalogManager.Validators;

namespace Chartplanner.Manager.CatalogManager
{
    // not a singleton, is a new instance every time it is used
    public static class CatalogUpdateFactory
    {
        /// <summary>
        /// Process-wide flag, false at start; nothing in this file sets or reads it beyond that
        /// default.
        /// </summary>
        public static bool UpdateIsRunningMarker { get; set; } = false;
        public static ValidationFactory Validators { get; set; } = new ValidationFactory();
        public static RepositoryFactory Repository { get; set; } = new RepositoryFactory();

    }

    public class RepositoryFactory
    {
        /// <summary>
        /// Each read returns a new instance, so two reads never give the same object.
        /// </summary>
        public IUpdatePublications UpdatePublication
        {
            get { return new UpdatePublications(); }
        }
        public IUpdateNtms UpdateNtms
        {
            get { return new UpdateNtms(); }
        }
        public IUpdateContextualLayers UpdateContextualLayers
        {
            get { return new UpdateContextualLayers(); }
        }
        public IUpdateWmsLayers UpdateWmsLayers
        {
            get { return new UpdateWmsLayers(); }
        }

        public IUpdateThirdPartySw UpdateThirdPartySw
        {
            get { return new UpdateThirdPartySw(); }
        }

        public IUpdateChartplannerSw updateChartplannerSw
        {
            get { return new UpdateChartplannerSw(); }
        }

    }
    
    public class ValidationFactory
    {
        public IValidateChartplannerUpdatePackage ValidateChartplannerUpdatePackage { get; set; } =
            new ValidateChartplannerDbUpdatePackage();
    }
}
