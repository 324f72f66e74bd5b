/*
 * Lets an unlicensed user pick a catalog provider, AVCS or ENC, and runs a catalog update from the
 * URL stored in that provider's setting.
 */
using System.Collections.Generic;
using System.Windows;
using Chartplanner.Manager.CatalogManager.Controller;
using Chartplanner.Manager.Settings;

namespace Chartplanner.Windows.TaskSelection.TaskSelectionWindows
{
    internal class SelectProviderTaskSelection : BaseTaskSelection
    {
        protected override string Title => "Choose provider";
        protected override string IconName => "DatabaseIcon";
        protected override string Text => $"Select a provider for the catalog:";

        protected override ICollection<TaskButtonDataContext> GetButtons(Window window)
        {
            return new List<TaskButtonDataContext>
            {
                new TaskButtonDataContext("AVCS", "DatabaseIcon", "Admirality Vector Charts Service", () => GetCatalog(GlobalSettingsManager.GetSetting(s => s.UnlicencedCatalogUpdateAvcs))),
                new TaskButtonDataContext("ENC", "DatabaseIcon", "Electronic Nautical Charts", () => GetCatalog(GlobalSettingsManager.GetSetting(s => s.UnlicencedCatalogUpdateEnc)))
            };
        }


        /// <summary>
        /// Creates a new update manager for each press and hands it the provider URL.
        /// </summary>
        private void GetCatalog(string url)
        {
            ProcessDbUpdateManager manager = new ProcessDbUpdateManager();
            manager.UpdateViaUrl(url);
        }
    }
}
