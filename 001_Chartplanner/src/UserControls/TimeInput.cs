/*
 * A text box for an hh:mm time that overwrites one digit at a time instead of inserting. Key
 * filtering lets through only digits and navigation keys; the text-input handler writes each digit
 * itself, corrects the hour digit, checks that the result parses as a time and then updates both
 * Text and TimeValue. While the box has focus, outside changes to TimeValue do not rewrite the
 * text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Chartplanner.UserControls
{
    class TimeInput : TextBox
    {
        public static readonly DependencyProperty TimeValueProperty =
            DependencyProperty.Register(nameof(TimeValue), typeof(TimeSpan), typeof(TimeInput),
                new PropertyMetadata(TimeSpan.Zero, OnTimeValueChanged));

        public TimeSpan TimeValue
        {
            get => (TimeSpan)GetValue(TimeValueProperty);
            set => SetValue(TimeValueProperty, value);
        }

        private static void OnTimeValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Skipped while focused so that an outside value change does not replace text the user
            // is editing.
            if (d is TimeInput timeInput && !timeInput._isTyping)
            {
                TimeSpan newValue = (TimeSpan)e.NewValue;
                timeInput.Text = newValue.ToString(TIME_FORMAT);
            }
        }

        private const string TIME_FORMAT = "hh\\:mm";
        private bool _isTyping;

        public TimeInput()
        {
            TimeSpan timeSpan = TimeSpan.Zero;
            Text = timeSpan.ToString(TIME_FORMAT);
            GotFocus += OnGotFocus;
            LostFocus += OnLostFocus;
            PreviewKeyDown += OnPreviewKeyDown;
            PreviewTextInput += OnPreviewTextInput;
        }

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            _isTyping = true;
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            _isTyping = false;
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Navigation keys pass untouched, and Return and Escape also move focus on, which ends
            // editing. Backspace, Delete and every other non-digit key are swallowed, so the text
            // keeps its five characters.
            if (e.Key == Key.Tab || e.Key == Key.Return || e.Key == Key.Escape || e.Key == Key.Left || e.Key == Key.Right ||
                e.Key == Key.Home || e.Key == Key.End)
            {
                if (e.Key == Key.Return || e.Key == Key.Escape)
                {
                    MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
                return;
            }

            if (e.Key >= Key.D0 && e.Key <= Key.D9 || e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
            {
                return;
            }

            e.Handled = true;
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Always marked handled so the TextBox never inserts the character itself; the code
            // below replaces one character in place.
            e.Handled = true;

            if (e.Text.Length != 1)
            {
                return;
            }

            if (!char.IsDigit(e.Text[0]))
            {
                return;
            }

            if (CaretIndex >= Text.Length)
            {
                return;
            }

            int caretIndex = CaretIndex;
            // A caret on the colon at index 2 is moved to 3, so a digit never replaces the
            // separator.
            caretIndex = EnsureCaretIndexIsValid(caretIndex);

            string newText = Text.Remove(caretIndex, 1).Insert(caretIndex, e.Text);

            // Handle hour part of time
            if (caretIndex == 0 && e.Text == "2")
            {
                // This is the limit when adding 2 as first number
                if (int.Parse(Text[1].ToString()) > 3)
                {
                    // In this case the hour is highest allowed - 23
                    newText = newText.Remove(1, 1).Insert(1, "3");
                }
            }

            // A first hour digit above 2 cannot start a valid hour, so it becomes 0 plus the digit
            // and the caret skips ahead. Example: typing 7 at the start of 12:30 gives 07:30, and
            // the caret lands on the minutes at index 3.
            if (caretIndex == 0 && int.Parse(e.Text) > 2)
            {
                newText = newText.Remove(0, 2).Insert(0, "0" + e.Text);
                caretIndex++;
            }

            // The parse rejects hours above 23 and minutes above 59, e.g. a 7 typed as the first
            // minute digit, and the text and caret then stay as they were.
            if (TimeSpan.TryParseExact(newText, TIME_FORMAT, null, out TimeSpan time))
            {
                Text      = newText;
                TimeValue = time;
                caretIndex++;
            }

            CaretIndex = EnsureCaretIndexIsValid(caretIndex);
        }

        private int EnsureCaretIndexIsValid(int caretIndex)
        {
            if (caretIndex < 0 || caretIndex > Text.Length)
            {
                caretIndex = Text.Length;
            }

            if (caretIndex == 2)
            {
                caretIndex = 3;
            }

            return caretIndex;
        }
    }
}
