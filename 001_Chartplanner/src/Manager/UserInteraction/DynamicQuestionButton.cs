/*
 * Button model for the dynamic question dialog. It pairs a caption with an action and raises
 * Clicked once the action has run.
 */
using System;
using System.Windows.Input;
using Chartplanner.WpfUtils;

namespace Chartplanner.Manager.UserInteraction
{
    public class DynamicQuestionButton : ObservableBase
    {
        private readonly Action _action;


        public DynamicQuestionButton(string text, Action action)
        {
            Text = text;
            _action = action;
        }

        public string Text { get; set; }

        /// <summary>
        /// Each read returns a new RelayCommand that wraps Execute.
        /// </summary>
        public ICommand Command => new RelayCommand(arg => Execute());

        public event EventHandler Clicked;

        private void Execute()
        {
            // The action runs before Clicked is raised, so a window listening for the click closes
            // only after the action returns. An exception from the action stops the event from
            // being raised.
            _action();
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
