/*
 * Contract for a change-notifying monitor of the ADP install: nullable install and update flags,
 * installed version, three health values and the oldest installed content week. Pause and UnPause
 * suspend and resume it.
 */
using Chartplanner.Helper.Net.Enums;
using System.ComponentModel;
using Dalmefen.Shared.Net.DateTimeHelpers;
using System;

namespace Chartplanner.ExternalSoftware.AdpSdkManager
{
    public interface IAdpMonitor : INotifyPropertyChanged
    {
        bool? IsAdpInstalled { get; }
        Version InstalledAdpSwVersion { get; }
        bool? IsNewAdpSoftwareAvailable { get; }
        HealthStatus AdpSoftwareHealth { get; }
        HealthStatus AdpContentHealth { get; }
        HealthStatus Health { get;  }
        YearWeek OldestInstalledAdpContent { get; }

        void Pause();

        void UnPause();
    }
}
