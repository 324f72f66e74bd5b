/*
 * Contract for one module action: icon name, tooltip, visibility and health status for display,
 * CanExecute as a gate, ExecuteActionAsync to run it, TaskInfo for its task, and InvokeRefresh
 * alongside the Refresh event.
 */
using System;
using System.Threading.Tasks;
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Net.Enums;

namespace Chartplanner.Modules
{
    public interface IModuleAction
    {
        event EventHandler<EventArgs> Refresh;

        void InvokeRefresh();

        bool IsVisible { get; }

        string IconName { get; } 

        string ToolTip { get; } 

        HealthStatus HealthStatus { get; }

        ITaskInfo TaskInfo { get; }

        bool CanExecute { get; }

        Task ExecuteActionAsync();  
    }
}
