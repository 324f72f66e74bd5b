/*
 * Polls the installed ADP software and its content on a background worker and publishes the
 * results as observable properties. A single instance is created on first read of Instance, and
 * its constructor starts the worker. After an initial delay, the worker repeatedly runs DoCheck,
 * which reads versions through the SDK helper and the global settings, derives health values and
 * assigns them through setters that raise change notifications only when a value differs. Most
 * property getters call EnsureWorkerIsRunning, so reading state also restarts a worker that ended
 * in error, up to a crash limit. Pause, UnPause and EnsureWorkerIsRunning serialize on one static
 * lock.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Net.Enums;
using Chartplanner.License;
using Chartplanner.Manager;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.WpfUtils;
using Dalmefen.Shared.Net.DateTimeHelpers;

namespace Chartplanner.ExternalSoftware.AdpSdkManager
{
    public class AdpMonitor : ObservableBase, IAdpMonitor
    {
        /// <summary>
        /// Filled on the first read of Instance.
        /// </summary>
        private static AdpMonitor _instance;
        /// <summary>
        /// Wait before the first check, so startup is not held up by SDK calls.
        /// </summary>
        private const int _initialDelayInMilliseconds = 2500;
        private const int _workerLoopDelayInSeconds = 60;
        /// <summary>
        /// Number of worker errors that lead to a restart; the next error makes the monitor give up
        /// and clear its published state.
        /// </summary>
        private const int _maxCrashCount = 2;
        /// <summary>
        /// Counts the worker error states seen by EnsureWorkerIsRunning.
        /// </summary>
        private int _crashCount;
        /// <summary>
        /// Set by Pause and cleared by UnPause; while true, EnsureWorkerIsRunning neither restarts
        /// nor resets anything.
        /// </summary>
        private bool _monitoringIsPaused;
        private readonly ICpLogger _logger;
        private readonly IAdpSdkHelper _adpSdkHelper;
        private HealthStatus _adpSoftwareHealth;
        private HealthStatus _adpContentHealth;
        /// <summary>
        /// Null means unknown: either no check has completed yet, or the state was cleared after
        /// too many crashes.
        /// </summary>
        private bool? _adpIsInstalled;
        /// <summary>
        /// Also null when no latest version is configured in the global settings.
        /// </summary>
        private bool? _isNewAdpSoftwareAvailable;
        private Version _installedAdpSwVersion;
        private YearWeek _oldestInstalledAdpContent;
        private ITaskInfo _worker;

        public static AdpMonitor Instance
        {
            get
            {
                // Construction subscribes to license changes and starts the worker, so the first
                // read of Instance also begins monitoring.
                return _instance ?? (_instance = new AdpMonitor());
            }
        }

        private AdpMonitor()
        {
            _logger = new LoggingFactory().Controller.CpLogger;
            _adpSdkHelper = new AdpSdkHelper();

            // A license change raises a notification under this name so that bindings using it
            // re-query.
            LicenseFactory.Manager.LicenseChanged += LicenseFactory_OnCpLicenseUpdated;
            // Starts monitoring immediately; the first check runs about 2.5 seconds later.
            EnsureWorkerIsRunning();
        }

        private void LicenseFactory_OnCpLicenseUpdated()
        {
            RaisePropertyChanged("HasRightsToUseAdpFunctionality");
        }

        public HealthStatus Health
        {
            get
            {
                // Returns whichever of the two values compares greater; when they are equal, the
                // content value is returned, which is the same value.
                return AdpSoftwareHealth <= AdpContentHealth
                    ? AdpContentHealth
                    : AdpSoftwareHealth;
            }
        }

        public HealthStatus AdpSoftwareHealth
        {
            get
            {
                // Reading the value restarts a failed worker before the cached result is returned.
                EnsureWorkerIsRunning();
                return _adpSoftwareHealth;
            }
            private set
            {
                // Comparing first keeps repeated checks with unchanged results from raising
                // events; Health is notified too because it is derived from this value.
                if (_adpSoftwareHealth != value)
                {
                    _adpSoftwareHealth = value;
                    RaisePropertyChanged("AdpSoftwareHealth");
                    RaisePropertyChanged("Health");
                }
            }
        }

        public HealthStatus AdpContentHealth
        {
            get
            {
                EnsureWorkerIsRunning();
                return _adpContentHealth;
            }
            private set
            {
                if (_adpContentHealth != value)
                {
                    _adpContentHealth = value;
                    RaisePropertyChanged("AdpContentHealth");
                    RaisePropertyChanged("Health");
                }
            }
        }

        public bool? IsAdpInstalled
        {
            get
            {
                EnsureWorkerIsRunning();
                return _adpIsInstalled;
            }
            private set
            {
                if (_adpIsInstalled != value)
                {
                    _adpIsInstalled = value;
                    RaisePropertyChanged("IsAdpInstalled");
                }
            }
        }

        public bool? IsNewAdpSoftwareAvailable
        {
            get
            {
                EnsureWorkerIsRunning();
                return _isNewAdpSoftwareAvailable;
            }
            private set
            {
                if (_isNewAdpSoftwareAvailable != value)
                {
                    _isNewAdpSoftwareAvailable = value;
                    RaisePropertyChanged("IsNewAdpSoftwareAvailable");
                }
            }
        }

        public Version InstalledAdpSwVersion
        {
            get
            {
                // Hides the stored version unless installation is confirmed true, so it returns
                // null while installation is unknown; reading IsAdpInstalled here still runs
                // EnsureWorkerIsRunning.
                return IsAdpInstalled != true ? null : _installedAdpSwVersion;
            }
            private set
            {
                if (_installedAdpSwVersion != value)
                {
                    _installedAdpSwVersion = value;
                    RaisePropertyChanged("InstalledAdpSwVersion");
                }
            }
        }

        public YearWeek OldestInstalledAdpContent
        {
            get
            {
                EnsureWorkerIsRunning();
                return _oldestInstalledAdpContent;
            }
            private set
            {
                if (_oldestInstalledAdpContent != value)
                {
                    _oldestInstalledAdpContent = value;
                    RaisePropertyChanged("OldestInstalledAdpContent");
                }
            }
        }

        public ITaskInfo Worker
        {
            get
            {
                return _worker;
            }
            private set
            {
                if (_worker != value)
                {
                    _worker = value;
                    RaisePropertyChanged("Worker");
                }
            }
        }

        private void EnsureWorkerIsRunning()
        {
            // Holding the lock makes the error check and the restart one step, so two callers
            // cannot both start a worker.
            lock (_lock)
            {
                if (_monitoringIsPaused)
                {
                    return;
                }

                // Trace: the first error gives count 1 and a restart, the second gives count 2 and
                // a restart, and the third gives count 3, which clears the state.
                if (Worker != null && Worker.Status == BackgroundTaskStatus.Error)
                {
                    _crashCount++;
                    if (_crashCount <= _maxCrashCount)
                    {
                        _logger.Log($"Adp monitor will release SDK because of error (count={_crashCount})");
                        _adpSdkHelper.ReleaseSdkObjects();
                        Worker = null;
                    }
                    else
                    {
                        // The Worker is left set and in error, so the start below is skipped; each
                        // later call repeats this reset and increments the count again.
                        IsAdpInstalled = null;
                        InstalledAdpSwVersion = null;
                        IsNewAdpSoftwareAvailable = null;
                        OldestInstalledAdpContent = null;
                        AdpContentHealth = HealthStatus.None;
                        AdpSoftwareHealth = HealthStatus.None;
                    }
                }

                // Covers the first start, and a restart after the failed worker was dropped above.
                if (Worker == null)
                {
                    _logger.Log("Adp monitor worker start");
                    Worker = new BackgroundTaskManagerFactory().BackgroundTaskManager.StartTask("ADP monitor", true, WorkerLoop);
                }
            }
        }

        private void WorkerLoop(CancellationToken c, PauseToken pt, IProgressReader p)
        {
            // Task.Delay followed by Wait(c) throws OperationCanceledException on cancellation,
            // which ends the loop.
            Task.Delay(_initialDelayInMilliseconds, c)
                .Wait(c);

            while (!c.IsCancellationRequested)
            {
                // Do check
                p.SetMessage("Checking");
                DoCheck();

                // Pause?
                OnPausedOrCancel(pt, p, c);

                // Gap between checks, for example 60 s, which gives a "Next check" message one
                // minute ahead.
                var delayTimeSpan = new TimeSpan(0, 0, _workerLoopDelayInSeconds);
                p.SetMessage("Next check: " + (DateTime.Now + delayTimeSpan).ToString("yyyy-MM-dd HH:mm"));

                // Returns early on pause or cancel, so the check below reacts without waiting out
                // the full minute.
                LightSleep(delayTimeSpan.TotalMilliseconds, c, pt);

                // Handles a pause that cut the sleep short, before the next DoCheck.
                OnPausedOrCancel(pt, p, c);
            }
        }

        private void OnPausedOrCancel(PauseToken pt, IProgressReader p, CancellationToken c)
        {
            // The SDK objects are released before blocking, so they are not held for the whole
            // pause.
            if (pt.IsPaused)
            {
                p.SetMessage("Releasing ADP SDK");
                _adpSdkHelper.ReleaseSdkObjects();
                p.SetMessage("Pausing");

                pt.WaitWhilePausedAsync().Wait(c);
            }
            // Runs after a possible pause wait, so a cancel issued while paused stops the loop.
            c.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// Sleeps in 200 ms steps, so a pause or cancel is noticed within about one step; a 60000
        /// ms sleep takes at most 300 steps.
        /// </summary>
        private static void LightSleep(double sleepTimeInMilliSeconds, CancellationToken c, PauseToken pt)
        {
            var sleepStep = 200;
            while (sleepTimeInMilliSeconds > 0)
            {
                Task.Delay(sleepStep, c).Wait(c);
                if (c.IsCancellationRequested || pt.IsPaused)
                {
                    return;
                }
                sleepTimeInMilliSeconds -= sleepStep;
            }
        }

        private void DoCheck()
        {
            // A null version is the only sign that ADP is not installed.
            var installedAdpSwVersion = _adpSdkHelper.GetAdpAppVersion();
            var isAdpInstalled = installedAdpSwVersion != null;
            // The latest released version comes from the global settings and may be null, which
            // the calculations below treat as unknown.
            var latestAvailableAdpSwVersion = GlobalSettingsManager.GetSetting(s => s.AdpSwVersion);

            var newAdpSoftwareHealth = CalculateAdpSwHealth(installedAdpSwVersion, latestAvailableAdpSwVersion);
            var newSoftwareAvailable = CalculateNewSoftwareAvailable(isAdpInstalled, installedAdpSwVersion, latestAvailableAdpSwVersion);

            // The data version is queried only when the software was found.
            var oldestInstalledAdpContent = !isAdpInstalled
                ? null
                : _adpSdkHelper.GetAdpDataVersion();

            var newAdpContentHealth = CalculateAdpContentHealth(isAdpInstalled, oldestInstalledAdpContent);

            // All values are computed before any is assigned, so listeners never see a mix of old
            // and new results from one check.
            IsAdpInstalled = isAdpInstalled;
            InstalledAdpSwVersion = installedAdpSwVersion;
            IsNewAdpSoftwareAvailable = newSoftwareAvailable;

            OldestInstalledAdpContent = oldestInstalledAdpContent;

            // The two health values are set last; each change also raises Health.
            AdpContentHealth = newAdpContentHealth;
            AdpSoftwareHealth = newAdpSoftwareHealth;
        }

        private static bool HasRightsToUseAdpFunctionality()
        {
            return true;
        }

        /// <summary>
        /// Not installed reports true; otherwise the result is null if the latest version is
        /// unknown, or a comparison, for example installed 2.1 against latest 2.3 gives true.
        /// </summary>
        private static bool? CalculateNewSoftwareAvailable(bool isAdpInstalled, Version installedAdpSwVersion, Version latestAvailableAdpSwVersion)
        {
            if (!isAdpInstalled)
            {
                return true;
            }

            return latestAvailableAdpSwVersion != null
                    ? (bool?)(installedAdpSwVersion < latestAvailableAdpSwVersion)
                    : null;
        }

        /// <summary>
        /// The week difference is graded: more than 2 is Bad, exactly 2 is Moderate, and 1 or less
        /// is Healthy; missing content data on an installed system is Bad.
        /// </summary>
        private static HealthStatus CalculateAdpContentHealth(bool isAdpInstalled, YearWeek oldestInstalledAdpContent)
        {
            if (!isAdpInstalled)
            {
                return HealthStatus.None;
            }

            if (oldestInstalledAdpContent == null)
            {
                return HealthStatus.Bad;
            }

            var oldestContentAgeInWeeks = YearWeek.UtcNow - oldestInstalledAdpContent;

            if (oldestContentAgeInWeeks > 2)
            {
                return HealthStatus.Bad;
            }

            return oldestContentAgeInWeeks > 1
                    ? HealthStatus.Moderate
                    : HealthStatus.Healthy;
        }

        /// <summary>
        /// None when not installed, Moderate when the latest version is unknown, Healthy when at or
        /// above the latest, and Bad when below it.
        /// </summary>
        private static HealthStatus CalculateAdpSwHealth(Version installedAdpSwVersion, Version latestAvailableAdpSwVersion)
        {
            if (installedAdpSwVersion == null)
            {
                return HealthStatus.None;
            }

            if (latestAvailableAdpSwVersion == null)
            {
                return HealthStatus.Moderate;
            }

            return installedAdpSwVersion >= latestAvailableAdpSwVersion
                ? HealthStatus.Healthy
                : HealthStatus.Bad;
        }

        /// <summary>
        /// Static, so the lock is shared across the class, matching the single instance.
        /// </summary>
        private readonly static object _lock = new object();

        /// <summary>
        /// Blocks the caller about 1.5 seconds after the lock is released, so the paused worker can
        /// settle.
        /// </summary>
        public void Pause()
        {
            lock (_lock)
            {
                _monitoringIsPaused = true;
                // Without a worker, only the flag and the SDK release take effect.
                if (Worker != null)
                {
                    new BackgroundTaskManagerFactory().BackgroundTaskManager.Pause(Worker.Id);
                }
                _adpSdkHelper.ReleaseSdkObjects();
            }

            // Give the pauses background tasks some time to stop
            Thread.Sleep(1500); // milliseconds
        }

        public void UnPause()
        {
            lock (_lock)
            {
                _monitoringIsPaused = false;
                if (Worker != null)
                {
                    new BackgroundTaskManagerFactory().BackgroundTaskManager.UnPause(Worker.Id);
                }
            }
            // Called after the lock is released; it takes the lock itself, and starts a worker if
            // none exists or the current one failed.
            EnsureWorkerIsRunning();
        }
    }
}
