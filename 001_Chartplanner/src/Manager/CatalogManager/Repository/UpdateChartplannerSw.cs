/*
 * Stores the latest Chartplanner version in global settings, keeping major, minor and build and
 * always setting the revision to zero.
 */
using Chartplanner.BackgroundTasks;
using Chartplanner.Manager.Settings;
using System;

namespace Chartplanner.Manager.CatalogManager.Repository
{
    public class UpdateChartplannerSw : IUpdateChartplannerSw
    {
        public void Update(Version latestChartplannerVersionFromDbUpdate, IProgressReader progressReporter = null)
        {
            if (progressReporter != null)
            {
                progressReporter.SetMessage("Updating Chartplanner latest version");
            }

            // The message above is set even when the version is null and nothing gets saved.
            if (latestChartplannerVersionFromDbUpdate == null)
            {
                return;
            }

            GlobalSettingsManager.SaveSetting(s => s.LatestChartplannerVersion =
                new Version(latestChartplannerVersionFromDbUpdate.Major, latestChartplannerVersionFromDbUpdate.Minor, latestChartplannerVersionFromDbUpdate.Build, 0));
        }
    }
}
