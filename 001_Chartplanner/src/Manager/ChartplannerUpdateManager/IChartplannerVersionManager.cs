using Chartplanner.BackgroundTasks;
using Chartplanner.Manager.UserInteraction;

namespace Chartplanner.Manager.ChartplannerUpdateManager
{
    public interface IChartplannerVersionManager
    {
        string GetUpdateInformation();
        /// <summary>
        /// ApplyAllUpdatesInBackground reports through a progress reader, while ApplyAllUpdates can
        /// also be given a progress indicator.
        /// </summary>
        void ApplyAllUpdatesInBackground(IProgressReader progressReader);
        void ApplyAllUpdates(IProgressIndicator progressIndicator = null);
        
        /// <summary>
        /// Applying all updates from the local disk. This is the same as when
        /// running chartplanner with the commandline argument "-UpdatedFrom*".
        /// </summary>
        /// <returns>True is there were updates, false if there were not.</returns>
        bool ApplyAllUpdatesFromLocalStorage();
    }
}
