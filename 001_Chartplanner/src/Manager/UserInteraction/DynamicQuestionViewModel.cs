/*
 * View model for the dynamic question dialog. It holds the question text and the buttons, and it
 * merges their clicks into one event.
 */
using System;
using System.Collections.Generic;
using Chartplanner.WpfUtils;

namespace Chartplanner.Manager.UserInteraction
{
    public class DynamicQuestionViewModel : ObservableBase
    {
        public DynamicQuestionViewModel(string question, List<DynamicQuestionButton> buttons)
        {
            Question = question;
            Buttons = buttons;
            // Only the buttons in the constructor's list are wired. Buttons added later, or a list
            // set through the property, raise no ButtonClicked.
            foreach (var b in Buttons) b.Clicked += OnButtonClicked;
        }

        public string Question { get; set; }
        public List<DynamicQuestionButton> Buttons { get; set; }

        public event EventHandler ButtonClicked;

        private void OnButtonClicked(object sender, EventArgs e)
        {
            // The clicked button is passed on as the sender.
            ButtonClicked?.Invoke(sender, e);
        }
    }
}
