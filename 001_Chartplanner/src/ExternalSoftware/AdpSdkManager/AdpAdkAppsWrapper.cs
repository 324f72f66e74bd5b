/*
 * Keeps one lazily created instance of each ADP SDK automation object and releases them all on
 * demand. The cached instances live in static fields and every getter and the release path lock on
 * one static object, so all wrapper instances share the same objects. A getter returns the cached
 * object or creates it on its first call. ReleaseImmediately drops each one through
 * Marshal.FinalReleaseComObject and clears its field, so the next getter call creates a fresh
 * object. A release that leaves a nonzero count throws AdpSdkException and stops the releases
 * after it.
 */
using System.Runtime.InteropServices;

using ADP.Licensing;
using ADP.Lights;
using ADP.TotalTide;
using ADP.ADRS;
using ADP.ADRS2;
using ADP.ADRS6;
using ADP.Updating;

namespace Chartplanner.ExternalSoftware.AdpSdkManager
{
    public class AdpAdkAppsWrapper : IAdpAdkAppsWrapper
    {
        /// <summary>
        /// A single lock is used by all getters and by ReleaseImmediately, so an object cannot be
        /// created while the objects are being released. Because the lock is static, it guards the
        /// static fields across every wrapper instance.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// These fields are null until their getter is first called and become null again after
        /// release. The Release helpers test for null, so releasing an object that was never
        /// created does nothing.
        /// </summary>
        private static Application2 _totalTideApp = null;
        private static ADP.Lights.Application _lightsApp = null;
        private static Settings _settingsApp = null;
        private static KeyManager _keymanagerApp = null;
        private static UpdateState _updateStateApp = null;
        private static ADP.ADRS.Application _adrs1345App = null;
        private static ADP.ADRS2.Application _adrs2App = null;
        private static ADP.ADRS6.Application _adrs6App = null;
        private static ApplyDataUpdates _applyDataUpdatesApp = null;

        #region GetApps
        /// <summary>
        /// Every Get method repeats this pattern. Under the lock it creates the object only when
        /// the field is null and then returns the cached reference. Concurrent first calls
        /// therefore still produce one instance, and later calls get that same instance until
        /// ReleaseImmediately clears it.
        /// </summary>
        public Application2 GetTotalTideApp()
        {
            lock (_lock)
            {
                if (_totalTideApp == null)
                {
                    // Creating the Class type instantiates the COM object, and the field holds it
                    // through its interface type.
                    _totalTideApp = new Application2Class();
                }
                return _totalTideApp;
            }
        }

        public ADP.Lights.Application GetListOfLightsApp()
        {
            lock (_lock)
            {
                if (_lightsApp == null)
                {
                    _lightsApp = new ADP.Lights.ApplicationClass();
                }
                return _lightsApp;
            }
        }

        public ADP.ADRS.Application GetAdrs1345Application()
        {
            lock (_lock)
            {
                if (_adrs1345App == null)
                {
                    _adrs1345App = new ADP.ADRS.ApplicationClass();
                }
                return _adrs1345App;
            }
        }

        public ADP.ADRS2.Application GetAdrs2Application()
        {
            lock (_lock)
            {
                if (_adrs2App == null)
                {
                    _adrs2App = new ADP.ADRS2.ApplicationClass();
                }
                return _adrs2App;
            }
        }

        public ADP.ADRS6.Application GetAdrs6Application()
        {
            lock (_lock)
            {
                if (_adrs6App == null)
                {
                    _adrs6App = new ADP.ADRS6.ApplicationClass();
                }
                return _adrs6App;
            }
        }

        public Settings GetSettingsApp()
        {
            lock (_lock)
            {
                if (_settingsApp == null)
                {
                    _settingsApp = new SettingsClass();
                }
                return _settingsApp;
            }
        }

        public KeyManager GetKeyManagerApp()
        {
            lock (_lock)
            {
                if (_keymanagerApp == null)
                {
                    _keymanagerApp = new KeyManagerClass();
                }
                return _keymanagerApp;
            }
        }

        public UpdateState GetUpdateStateApp()
        {
            lock (_lock)
            {
                if (_updateStateApp == null)
                {
                    _updateStateApp = new UpdateStateClass();
                }
                return _updateStateApp;
            }
        }

        public ApplyDataUpdates GetApplyDataUpdatesApp()
        {
            lock (_lock)
            {
                if (_applyDataUpdatesApp == null)
                {
                    _applyDataUpdatesApp = new ApplyDataUpdatesClass();
                }
                return _applyDataUpdatesApp;
            }
        }

        #endregion

        /// <summary>
        /// The releases run in a fixed order while the lock is held. If one throws, the objects
        /// after it in this list keep their references. The failing field is not cleared either, so
        /// a later call retries all of those releases.
        /// </summary>
        public void ReleaseImmediately()
        {
            lock (_lock)
            {
                ReleaseTotalTide();
                ReleaseLights();
                ReleaseAdrs1345();
                ReleaseAdrs2();
                ReleaseAdrs6();
                ReleaseSettings();
                ReleaseKeyManager();
                ReleaseUpdateState();
                ReleaseApplyDataUpdates();
            }
        }

        #region private methods

        private void ReleaseApplyDataUpdates()
        {
            if (_applyDataUpdatesApp != null)
            {
                // FinalReleaseComObject sets the runtime wrapper's reference count to zero and
                // returns the new count. Any result other than zero counts as a failed release:
                // the field keeps its value and AdpSdkException is thrown.
                if (Marshal.FinalReleaseComObject(_applyDataUpdatesApp) != 0)
                {
                    throw new AdpSdkException("Release of ADP Apply Data Updates application failed");
                }
                _applyDataUpdatesApp = null;
            }
        }

        private void ReleaseUpdateState()
        {
            if (_updateStateApp != null)
            {
                if (Marshal.FinalReleaseComObject(_updateStateApp) != 0)
                {
                    throw new AdpSdkException("Release of ADP Update State application failed");
                }
                _updateStateApp = null;
            }
        }

        private void ReleaseKeyManager()
        {
            if (_keymanagerApp != null)
            {
                if (Marshal.FinalReleaseComObject(_keymanagerApp) != 0)
                {
                    throw new AdpSdkException("Release of ADP Key Manager application failed");
                }
                _keymanagerApp = null;
            }
        }

        private void ReleaseSettings()
        {
            if (_settingsApp != null)
            {
                if (Marshal.FinalReleaseComObject(_settingsApp) != 0)
                {
                    throw new AdpSdkException("Release of ADP Settings application failed");
                }
                _settingsApp = null;
            }
        }

        private void ReleaseAdrs6()
        {
            if (_adrs6App != null)
            {
                if (Marshal.FinalReleaseComObject(_adrs6App) != 0)
                {
                    throw new AdpSdkException("Release of ADP ADRS6 application failed");
                }
                _adrs6App = null;
            }
        }

        private void ReleaseAdrs2()
        {
            if (_adrs2App != null)
            {
                if (Marshal.FinalReleaseComObject(_adrs2App) != 0)
                {
                    throw new AdpSdkException("Release of ADP ADRS2 application failed");
                }
                _adrs2App = null;
            }
        }

        private void ReleaseAdrs1345()
        {
            if (_adrs1345App != null)
            {
                if (Marshal.FinalReleaseComObject(_adrs1345App) != 0)
                {
                    throw new AdpSdkException("Release of ADP ADRS1345 application failed");
                }
                _adrs1345App = null;
            }
        }

        private void ReleaseLights()
        {
            if (_lightsApp != null)
            {
                if (Marshal.FinalReleaseComObject(_lightsApp) != 0)
                {
                    throw new AdpSdkException("Release of ADP List of Lights application failed");
                }
                _lightsApp = null;
            }
        }

        /// <summary>
        /// This follows the same pattern as the other Release helpers. It touches only a static
        /// field, so it can be static, and it runs under the lock held by ReleaseImmediately.
        /// </summary>
        private static void ReleaseTotalTide()
        {
            if (_totalTideApp != null)
            {
                if (Marshal.FinalReleaseComObject(_totalTideApp) != 0)
                {
                    throw new AdpSdkException("Release of ADP Total Tide application failed");
                }
                _totalTideApp = null;
            }
        }

        #endregion

    }
}
