/*
 * A whole-number spinner whose up and down buttons step CurrentValue by one and whose text box
 * accepts only typed digits, committing a parsed value when focus leaves. Each value written
 * through the CurrentValue wrapper or the focus handler is clamped to the MinValue to MaxValue
 * range. MinValue and MaxValue both default to 0, so an unconfigured control holds CurrentValue at
 * 0.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Chartplanner.UserControls.Buttons
{
    /// <summary>
    /// Interaction logic for NumericUpDownControl.xaml
    /// </summary>
    public partial class NumericUpDownControl : UserControl
    {
        public NumericUpDownControl()
        {
            InitializeComponent();
        }

        #region DependencyProperties

        public static readonly DependencyProperty CurrentValueProperty =
            DependencyProperty.Register("CurrentValue", typeof(int), typeof(NumericUpDownControl));

        /// <summary>
        /// Clamping happens only in this CLR setter; bindings and direct SetValue calls write the
        /// dependency property without it. The equality check runs before clamping. Min is applied
        /// before Max, so with MinValue 5 and MaxValue 3 every value ends up as 3.
        /// </summary>
        public int CurrentValue
        {
            get => (int)GetValue(CurrentValueProperty);
            set
            {
                if (CurrentValue == value)
                {
                    return;
                }
                if (value < MinValue)
                {
                    value = MinValue;
                }
                if (value > MaxValue)
                {
                    value = MaxValue;
                }
                SetValue(CurrentValueProperty, value);
            }
        }

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(int), typeof(NumericUpDownControl));

        public int MaxValue
        {
            get => (int)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(int), typeof(NumericUpDownControl));

        public int MinValue
        {
            get => (int)GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }
        #endregion

        /// <summary>
        /// With MaxValue 10 and CurrentValue 10, the increment asks for 11, which the setter clamps
        /// back to 10.
        /// </summary>
        private void ButtonUpClick(object sender, RoutedEventArgs e)
        {
            CurrentValue++;
        }

        private void ButtonDownClick(object sender, RoutedEventArgs e)
        {
            CurrentValue--;
        }

        /// <summary>
        /// Any non-digit character in the typed text, including a minus sign or a decimal point,
        /// marks the input as handled so it never reaches the text box; negative values therefore
        /// cannot be typed.
        /// </summary>
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            var regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Text that fails to parse, such as an empty box or a number beyond the int range, is
        /// ignored and stays as typed. Otherwise, with MinValue 1 and MaxValue 5, typing 9 commits
        /// 5.
        /// </summary>
        private void LostFocusHandler(object sender, RoutedEventArgs e)
        {
            if (!int.TryParse(_textBox.Text, out var result))
            {
                return;
            }
            if (result < MinValue)
            {
                result = MinValue;
            }
            if (result > MaxValue)
            {
                result = MaxValue;
            }
            CurrentValue = result;
        }
    }
}
