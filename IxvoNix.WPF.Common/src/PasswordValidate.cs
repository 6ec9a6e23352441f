/*
 * Checks a password entry: it must have non-blank text of at most four characters. It is a plain
 * class rather than a ValidationRule, so callers invoke Validate directly.
 */
using System.Windows.Controls;

namespace IxvoNix.WPF.Common
{
    public class PasswordValidate
    {
        public ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // A value that is not a string throws InvalidCastException here.
            string text = (string)value;
            if (string.IsNullOrWhiteSpace(text) || text == null)
            {
                return new ValidationResult(false, "Pole musi zostać wypełnione");
            }
            else if (text.Length > 4)
            {
                return new ValidationResult(false, "Hasło może mieć maksymalnie 4 znaki");
            }
            else
                return ValidationResult.ValidResult;
        }
    }
}
