using System;
using System.Collections.Generic;
using System.Linq;
using Chartplanner.Helper.Net.Enums;

namespace Chartplanner.Modules
{
    /// <summary>
    /// Base of the modules shown as cards on the start tab; a derived module adds its actions in
    /// its constructor and overrides what it knows of itself.
    /// </summary>
    internal abstract class Module : IModule
    {
        protected Module(string name, string info)
        {
            Name = name;
            Info = info;
            Actions = new List<IModuleAction>();
        }

        public event EventHandler<EventArgs> Refresh;

        public string Name { get; }

        public string Info { get; }

        public ICollection<IModuleAction> Actions { get; }

        public virtual string SubTitle => null;

        public virtual string StatusText => string.Empty;

        public virtual bool IsEnabled => true;

        public virtual bool IsVisible => true;

        public virtual Version Version => null;

        public virtual HealthStatus HealthStatus => HealthStatus.None;

        public void InvokeRefresh()
        {
            Refresh?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The worst state of the actions, in the order of the enum (None, Healthy, Moderate, Bad).
        /// </summary>
        protected HealthStatus GetHealthStatusFromActions()
        {
            return Actions.Select(a => a.HealthStatus).DefaultIfEmpty(HealthStatus.None).Max();
        }

        /// <summary>
        /// "Not installed" when the software is known to be absent; otherwise the installed version,
        /// and the available one when it is newer. Unknown installation state gives no text.
        /// </summary>
        protected string GetVersionStatusText(bool? isInstalled, Version installedVersion, Version latestVersion)
        {
            if (isInstalled == null)
            {
                return string.Empty;
            }

            if (isInstalled == false)
            {
                return latestVersion == null ? "Not installed" : $"Not installed{Environment.NewLine}Available: {latestVersion}";
            }

            if (latestVersion != null && installedVersion != null && latestVersion > installedVersion)
            {
                return $"Installed: {installedVersion}{Environment.NewLine}Available: {latestVersion}";
            }

            return installedVersion == null ? string.Empty : $"Installed: {installedVersion}";
        }
    }
}
