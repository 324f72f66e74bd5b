/*
 * WPF validation rule that treats empty input as valid and otherwise applies a loose address shape
 * check. Any exception during the check turns into the same failure message.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Windows.Controls;

namespace Chartplanner.DbModel
{
    public class ValidationIsEmailTextBox : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            ValidationResult returnValue;

            if (!string.IsNullOrEmpty((string)value))
            {
                try
                {
                    returnValue = (((string)value).Contains("@") &&
                                   ((string)value).LastIndexOf(".") > ((string)value).IndexOf("@")
                        && ((string)value).Last() != '.') ? ValidationResult.ValidResult : new ValidationResult(false, "Incorrect email address");
                    return returnValue;
                }
                catch (Exception)
                {
                    returnValue = new ValidationResult(false, "Incorrect email address");
                }
            }
            else
            {
                return ValidationResult.ValidResult;
            }
            return returnValue;
        }
    }
}
