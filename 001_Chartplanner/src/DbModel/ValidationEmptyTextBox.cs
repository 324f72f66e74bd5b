/*
 * WPF validation rule that accepts any non-empty string, including whitespace, and rejects null or
 * empty input with a fixed message. The value is cast to string, so a non-string value throws.
 */
namespace Chartplanner.DbModel
{
    using System.Globalization;
    using System.Windows.Controls;

    public class ValidationEmptyTextBox : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (!string.IsNullOrEmpty((string)value))
            {
                return ValidationResult.ValidResult;
            }
            return new ValidationResult(false, "Vesselname is empty");
        }
    }
}
