/*
 * Hands out application objects from the ADP libraries, one getter for each, so callers ask this
 * wrapper rather than create them; ReleaseImmediately takes no arguments and applies to the
 * wrapper as a whole.
 */
namespace Chartplanner.ExternalSoftware.AdpSdkManager
{
    public interface IAdpAdkAppsWrapper
    {
        ADP.TotalTide.Application2 GetTotalTideApp();
        ADP.Lights.Application GetListOfLightsApp();
        ADP.ADRS.Application GetAdrs1345Application();
        ADP.ADRS2.Application GetAdrs2Application();
        ADP.ADRS6.Application GetAdrs6Application();
        ADP.Licensing.Settings GetSettingsApp();
        ADP.Licensing.KeyManager GetKeyManagerApp();
        ADP.Updating.UpdateState GetUpdateStateApp();
        ADP.Updating.ApplyDataUpdates GetApplyDataUpdatesApp();
        void ReleaseImmediately();
    }
}
