/*
 * Validates one 16-byte memory line as typed by the user. The mode comes from the check box behind
 * Wrapper: in text mode the UTF-8 encoding must fit in 16 bytes. In hex mode the input must be
 * exactly 16 space-separated tokens made only of hex digits. Wrapper must be set before validation
 * runs.
 */
using System;
using System.Text;
using System.Windows.Controls;

namespace IxvoNix.WPF.Common
{
    public class MemoryHalfPageValidation : ValidationRule
    {
        public IsTextPropertyWrapper Wrapper { get; set; }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            if (Wrapper.IsText)
            {
                string v = value as string;
                // Counts encoded bytes, not characters, so eight two-byte letters already fill the
                // limit.
                if(Encoding.UTF8.GetByteCount(v) > 16)
                {
                    return new ValidationResult(false, "Too many characters");
                }

                return ValidationResult.ValidResult;
            }
            else
            {
                var regex = new System.Text.RegularExpressions.Regex("[^a-fA-F0-9 ]");
                string v = (string)value;
                // Inner double spaces create empty tokens that count toward the 16, so such input
                // is rejected.
                var bytesArray = v.Trim().Split(' ');
                if (!regex.IsMatch(v) && bytesArray.Length == 16)
                {
                    return ValidationResult.ValidResult;
                }
            }

            // The hex-mode failure carries an empty message.
            return new ValidationResult(false, "");
            
        }
    }
}
