/*
 * View model for the text input window. It holds the label and the bound value, and it records
 * whether OK was used before closing the window.
 */
using System.Windows;
using System.Windows.Input;
using Chartplanner.WpfUtils;

namespace Chartplanner.Manager.UserInteraction
{
    public class TextInputViewModel : ObservableBase
    {
        private string _value;

        public TextInputViewModel(string label)
        {
            Label = label;
        }

        public string Label { get; }

        public string Value
        {
            get => _value;
            set
            {
                _value = value;
                // Raises the change notification so bindings stay in step when the value is set
                // from code.
                RaisePropertyChanged(nameof(Value));
            }
        }

        public bool Confirmed { get; private set; }

        /// <summary>
        /// Confirmed is set before the window closes so that GetTextInput reads true after
        /// ShowDialog returns.
        /// </summary>
        public ICommand OkCommand => new RelayCommand(_ =>
        {
            Confirmed = true;
            CloseAssociatedWindow();
        });

        /// <summary>
        /// Closes without touching Confirmed, so it stays false.
        /// </summary>
        public ICommand CancelCommand => new RelayCommand(_ => { CloseAssociatedWindow(); });
    }
}
