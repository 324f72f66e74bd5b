/*
 * Accepts only text that int.TryParse reads as a 32-bit integer under the current culture. Empty
 * input, decimals such as 1.5 and values beyond int range all get the same message.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Chartplanner.DbModel
{
    public class ValidationIsIntegerTextBox : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (!string.IsNullOrEmpty((string)value))
            {
                int result;
                if (int.TryParse((string)value, out result))
                {
                    return ValidationResult.ValidResult;
                }
            }
            return new ValidationResult(false, "Enter your IMO nr or ENC-Online Id");
        }
    }
}
