/*
 * Validates bound text as an IP address and returns a failed result with a message when the text
 * is empty or IPAddress.TryParse rejects it. A null value or one that is not a string throws
 * ArgumentException instead of returning any result.
 */
using IxvoNix.ViewModels.Concrete.Modules.MWE;
using System.Net;
using System.Windows.Controls;

namespace IxvoNix.WPF.Common
{
    public class IPAddressCanParseValidator : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            string text = value as string;
            if (text != null)
            {
                if (string.IsNullOrEmpty(text))
                    return new ValidationResult(false, "Adres IP nie może być pusty");
                IPAddress res;
                // TryParse accepts both IPv4 and IPv6 text, so either form counts as valid here.
                if (!IPAddress.TryParse(text, out res))
                    return new ValidationResult(false, "Zły format adresu IP");
                return ValidationResult.ValidResult;
            }
            throw new System.ArgumentException();
        }
    }
}
