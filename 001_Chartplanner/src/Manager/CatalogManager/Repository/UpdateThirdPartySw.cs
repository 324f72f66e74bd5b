/*
 * Copies third-party software versions into global settings, one setting per recognised software
 * name. Each array entry is checked against six fixed names with exact, case-sensitive string
 * equality. A match passes its version through RestoreUndifined and saves it with its own
 * SaveSetting call. Unrecognised names are ignored. A null array saves nothing, though the
 * progress message is still set. When two entries share a name, each saves in turn, so the later
 * one is saved last.
 */
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Net.Versions;
using Chartplanner.Manager.CatalogManager.DomainEntities;
using Chartplanner.Manager.Settings;
using System;

namespace Chartplanner.Manager.CatalogManager.Repository
{
    public class UpdateThirdPartySw : IUpdateThirdPartySw
    {
        public void Update(ThirdPartySwVersion[] thirdPartySwVersions, IProgressReader progressReporter = null)
        {
            if (progressReporter != null)
            {
                progressReporter.SetMessage("Updating third party sw versions");
            }

            if (thirdPartySwVersions == null)
            {
                return;
            }

            foreach (var swVersion in thirdPartySwVersions)
            {
                // The checks are separate ifs rather than else-ifs, but because the six names
                // differ, at most one can match per entry.
                if (swVersion.Software == "ADP")
                {
                    GlobalSettingsManager.SaveSetting(s => s.AdpSwVersion = swVersion.Version.RestoreUndifined());
                }

                if (swVersion.Software == "eNP")
                {
                    GlobalSettingsManager.SaveSetting(s => s.EnpSwVersion = swVersion.Version.RestoreUndifined());
                }

                if (swVersion.Software == "DBookshelf")
                {
                    GlobalSettingsManager.SaveSetting(s => s.DBookShelfSwVersion = swVersion.Version.RestoreUndifined());
                }

                if (swVersion.Software == "DLog")
                {
                    GlobalSettingsManager.SaveSetting(s => s.DLogSwVersion = swVersion.Version.RestoreUndifined());
                }

                if (swVersion.Software == "PortPro")
                {
                    GlobalSettingsManager.SaveSetting(s => s.PortProVersion = swVersion.Version.RestoreUndifined());
                }

                if (swVersion.Software == "EnpPublications")
                {
                    GlobalSettingsManager.SaveSetting(s => s.EnpPublicationsVersion = swVersion.Version.RestoreUndifined());
                }
            }
        }
    }
}
