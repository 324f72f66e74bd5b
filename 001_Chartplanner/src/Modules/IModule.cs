/*
 * Contract for a module that presents a name, subtitle, info, status text, version and health
 * status, enabled and visible flags, and a collection of actions, along with a Refresh event that
 * carries plain EventArgs.
 */
using System;
using System.Collections.Generic;
using Chartplanner.Helper.Net.Enums;

namespace Chartplanner.Modules
{
    internal interface IModule
    {
        event EventHandler<EventArgs> Refresh;

        string Name { get; }

        string SubTitle { get; }

        string Info { get; }

        string StatusText { get; }

        bool IsEnabled { get; }

        bool IsVisible { get; }

        Version Version { get; }

        HealthStatus HealthStatus { get; }

        ICollection<IModuleAction> Actions { get; }
    }
}
