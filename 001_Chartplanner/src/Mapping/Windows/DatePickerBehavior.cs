/*
 * An attached property that, when set to true on a DatePicker, rewrites the picker's text box to
 * show the selected date as yyyy-MM-dd. It hooks SelectedDateChanged for dates picked in the
 * calendar and LostFocus for typed input. The focus path defers its work on the dispatcher until
 * the current input handling has finished. Both paths end in FormatDatePicker.
 */
namespace Chartplanner.Mapping.Windows
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    public static class DatePickerBehavior
    {
        public static readonly DependencyProperty UseCustomFormatProperty =
            DependencyProperty.RegisterAttached(
                "UseCustomFormat",
                typeof(bool),
                typeof(DatePickerBehavior),
                new PropertyMetadata(false, OnUseCustomFormatChanged));

        public static bool GetUseCustomFormat(DependencyObject obj) => (bool)obj.GetValue(UseCustomFormatProperty);
        public static void SetUseCustomFormat(DependencyObject obj, bool value) => obj.SetValue(UseCustomFormatProperty, value);

        private static void OnUseCustomFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to true attaches the handlers; objects that are not a DatePicker, and
            // changes to false, are ignored.
            if (d is DatePicker datePicker && (bool)e.NewValue)
            {
                datePicker.SelectedDateChanged += OnSelectedDateChanged;  // fixes date when selecting in the calender
                datePicker.LostFocus += OnLostFocus;                      // fixes date when change dates is manually inputted
            }
        }

        private static void OnSelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            FormatDatePicker(sender as DatePicker);
        }

        private static void OnLostFocus(object sender, RoutedEventArgs e)
        {
            var datePicker = sender as DatePicker;
            
            // Queued at Loaded priority instead of run at once, so the text is rewritten only
            // after the focus change has been processed.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
            {
                FormatDatePicker(datePicker);
            }),DispatcherPriority.Loaded);
        }

        private static void FormatDatePicker(DatePicker datePicker)
        {
            if (datePicker == null)
            {
                return;
            }

            // With no selected date there is nothing to format, and the text box is left
            // unchanged.
            if (datePicker.SelectedDate == null)
            {
                return;
            }

            // ApplyTemplate makes sure the template parts exist before PART_TextBox is looked up.
            // If that part is missing or of another type, nothing is written.
            datePicker.ApplyTemplate();
            if (datePicker.Template?.FindName("PART_TextBox", datePicker) is System.Windows.Controls.Primitives.DatePickerTextBox textBox)
            {
                // The fixed pattern always gives a four-digit year and a two-digit month and day
                // joined by hyphens, whatever the current culture's short date pattern is.
                textBox.Text = datePicker.SelectedDate.Value.ToString("yyyy-MM-dd");
            }
        }
    }
}
