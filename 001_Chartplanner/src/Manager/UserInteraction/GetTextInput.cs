/*
 * Asks the user for a line of text in a modal window run on the dispatcher, and returns whether it
 * was confirmed together with the typed value.
 */
using System.Windows;
using System.Windows.Input;

namespace Chartplanner.Manager.UserInteraction
{
    public class GetTextInput : IGetTextInput
    {
        public TextInputResult GetInput(string title, string label)
        {
            var viewModel = new TextInputViewModel(label);

            Application.Current.Dispatcher.Invoke(() =>
            {
                var cursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = null;
                new WindowTextInput(title, viewModel).ShowDialog();
                Mouse.OverrideCursor = cursor;
            });

            // Confirmed is true only when OK was used. Cancel or closing the window gives false,
            // while Value still holds whatever was typed.
            return new TextInputResult {Confirmed = viewModel.Confirmed, Value = viewModel.Value};
        }
    }
}
