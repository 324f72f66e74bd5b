/*
 * Watches ENC datasets and raises change notifications for the subscription type, health, status
 * summary, relevant datasets and the task that is changing data. Starting a download takes
 * IAskUser and IInformUser. NotUpdated carries a string, and UpdateDone signals that an update has
 * finished.
 */
using System;
using System.ComponentModel;
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Net.Enums;
using Chartplanner.Manager.UserInteraction;
// ReSharper disable InconsistentNaming

namespace Chartplanner.Manager.DatasetDownloaderManager
{
    public enum EncSubscriptionType
    {
        Unknown,
        Avcs,
        Enc
    }

    interface IEncMonitor : INotifyPropertyChanged
    {
        event EventHandler<string> NotUpdated;
        
        event EventHandler<EventArgs> UpdateDone;

        EncSubscriptionType SubscriptionType { get;}
        HealthStatus DataSetsHealth { get; }
        string DataSetsStatusSummary { get;}
        string[] DataSetsRelevantForEnc { get; }
        ITaskInfo DataChangingTask { get;}

        void StartDownloadEnc(IAskUser askUser, IInformUser informUser);

        void StartImportEnc();
    }
}
