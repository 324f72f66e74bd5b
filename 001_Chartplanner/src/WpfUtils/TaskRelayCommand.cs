using System;
using System.Threading.Tasks;

namespace Chartplanner.WpfUtils
{
    /// <summary>
    /// Inherit from this Relay Command class if the Action should run on a separate Task
    /// This is required as some commands in Chartplanner needs to run on a separate Task,
    /// e.g. when a long running users selection command is moved to a separate Task.
    /// </summary>
    public class TaskRelayCommand : RelayCommand
    {
        public TaskRelayCommand(Action<object> execute) : base(execute)
        {
        }
        public TaskRelayCommand(Action<object> execute, Predicate<object> canExecute) : base(execute, canExecute)
        {
        }
        /// <summary>
        /// Returns at once and runs the action on the thread pool. The action must marshal any UI
        /// access itself, and its exceptions stay in the task instead of reaching the caller.
        /// </summary>
        public override void Execute(object parameter)
        {
            Task.Run(() => base.Execute(parameter));
        }
    }
}
