/*
 * Parses a dash-separated hex byte pattern such as "0A-??-FF" into a per-byte mask, where "??"
 * accepts any byte. It also builds a regex that matches the same pattern in text. IsMatch(byte[])
 * compares the mask position by position, and IsMatch(string) applies the regex. ToString rebuilds
 * the pattern in uppercase hex.
 */
using IxvoNix.Core.DataIO.Scripts.Base;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;

namespace IxvoNix.Core.DataIO.Scripts.Models
{
    public class InputSequence : Sequence
    {
        private const string WILDCARD_STRING = "??";

        private readonly Regex _sequenceRegex;
        /// <summary>
        /// One entry per dash-separated chunk. A null entry accepts any byte at that position.
        /// </summary>
        private readonly byte?[] _sequenceMaskArray;

        private InputSequence(byte?[] frameMask, Regex frameRegex)
        {
            _sequenceRegex = frameRegex;
            _sequenceMaskArray = frameMask;
        }

        public bool IsMatch(string inputText)
        {
            return _sequenceRegex.IsMatch(inputText);
        }

        public bool IsMatch(byte[] array)
        {
            if (array == null)
                throw new ArgumentNullException("Array to check match cannot be null");

            // The lengths must be equal. A three-byte mask never matches a four-byte array.
            if (array.Length != _sequenceMaskArray.Length)
                return false;

            for (int i = 0; i < array.Length; i++)
            {
                // A mask of [0A, null] accepts [0A, 7F] but rejects [0B, 7F].
                if (_sequenceMaskArray[i] != null && _sequenceMaskArray[i] != array[i])
                    return false;
            }

            return true;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in _sequenceMaskArray)
            {
                sb.Append(item == null ? "-??" : "-" + item.Value.ToString("X2"));
            }
            // Removes the dash that precedes the first entry. Parse guarantees at least one entry,
            // so this index always exists.
            return sb.Remove(0, 1).ToString();
        }

        public static InputSequence Parse(string inputText)
        {
            if (string.IsNullOrEmpty(inputText))
            {
                throw new ArgumentNullException("Text to parse cannot be empty or null");
            }

            // ToArray forces the lazy chunk parser, so any FormatException for bad chunks surfaces
            // here.
            byte?[] sequenceMaskExpectedInput = ParseByteArrayString(inputText).ToArray();
            // For example, "0A-??" becomes "0A-\S\S". The pattern is unanchored, so any text
            // containing it matches.
            string pattern = ConstructRegexPattern(inputText);
            var regex = new Regex(pattern);

            return new InputSequence(sequenceMaskExpectedInput, regex);
        }

        public static bool TryParse(string inputText, out InputSequence sequence)
        {
            // Unlike the catch-all below, empty or null input throws instead of returning false.
            if (string.IsNullOrEmpty(inputText))
            {
                throw new ArgumentNullException("Text to parse cannot be empty or null");
            }

            try
            {
                sequence = InputSequence.Parse(inputText);
                return true;
            }
            catch
            {
                sequence = null;
                return false;
            }
        }

        private static IEnumerable<byte?> ParseByteArrayString(string inputString)
        {
            string[] chunksOfString = inputString.Split('-');
            foreach (var stringByte in chunksOfString)
            {
                // Each chunk must be exactly two characters, so "0A--FF" (empty chunk) and "ABC"
                // both fail.
                if (stringByte.Length != 2)
                    throw new FormatException("Sttring chunk was invalid length");

                if (string.Compare(stringByte, WILDCARD_STRING) == 0)
                {
                    yield return null;
                    continue;
                }

                // A half wildcard such as "?A" is not "??" and fails here as invalid hex.
                byte convertedStringByte = byte.Parse(stringByte, System.Globalization.NumberStyles.HexNumber);
                yield return convertedStringByte;
            }
        }

        private static string ConstructRegexPattern(string byteStrings)
        {
            return byteStrings.Replace("?", @"\S");
        }
    }
}
