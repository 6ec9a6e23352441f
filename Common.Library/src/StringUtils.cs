using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Common.Library
{
    /// <summary>
    /// Text helpers: fixed-width printing, hex parsing, fallbacks for empty labels and the Caesar
    /// shift used by configuration files.
    /// </summary>
    public static class StringUtils
    {
        private const int ALPHABET_LENGTH = 26;

        /// <summary>
        /// Cuts text into pieces of count characters; the last piece may be shorter.
        /// </summary>
        public static IEnumerable<string> SplitByCount(string text, int count)
        {
            for (int i = 0; i < text.Length; i += count)
            {
                yield return text.Substring(i, Math.Min(count, text.Length - i));
            }
        }

        /// <summary>
        /// Shifts the Latin letters A-Z and a-z by key places within their own case, wrapping
        /// around the alphabet; every other character is kept. A negative key shifts back, so
        /// CaesarCipher(CaesarCipher(text, k), -k) gives text back. Configuration files store
        /// their JSON shifted by 786, that is 6 places.
        /// </summary>
        public static string CaesarCipher(this string text, int key)
        {
            int shift = ((key % ALPHABET_LENGTH) + ALPHABET_LENGTH) % ALPHABET_LENGTH;
            char[] result = text.ToCharArray();

            for (int i = 0; i < result.Length; i++)
            {
                char c = result[i];

                if (c >= 'A' && c <= 'Z')
                {
                    result[i] = (char)('A' + (c - 'A' + shift) % ALPHABET_LENGTH);
                }
                else if (c >= 'a' && c <= 'z')
                {
                    result[i] = (char)('a' + (c - 'a' + shift) % ALPHABET_LENGTH);
                }
            }

            return new string(result);
        }

        /// <summary>
        /// Right-aligns the text in a field at least length characters wide; longer text is kept
        /// whole.
        /// </summary>
        public static string PrintWithConstantLength(this string text, int length)
        {
            return (text ?? string.Empty).PadLeft(length);
        }

        /// <summary>
        /// Numbers are printed with the invariant culture, so a decimal point never clashes with
        /// the comma that separates COMTRADE values.
        /// </summary>
        public static string PrintWithConstantLength(this double value, int length)
        {
            return value.ToString(CultureInfo.InvariantCulture).PadLeft(length);
        }

        public static string PrintWithConstantLength(this int value, int length)
        {
            return value.ToString(CultureInfo.InvariantCulture).PadLeft(length);
        }

        public static string PrintWithConstantLength(this ulong value, int length)
        {
            return value.ToString(CultureInfo.InvariantCulture).PadLeft(length);
        }

        /// <summary>
        /// The first of text and the fallbacks that is not null, empty or blank; the last fallback
        /// when none is.
        /// </summary>
        public static string PrintWithFallback(this string text, params string[] fallbacks)
        {
            if (!string.IsNullOrWhiteSpace(text))
            {
                return text;
            }

            return fallbacks.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x)) ?? fallbacks.LastOrDefault();
        }

        /// <summary>
        /// How many leading characters of text, at most maxBytes of them, fit in maxBytes bytes
        /// of UTF-8: "żółw" with 4 gives 2, as ż and ó take two bytes each.
        /// </summary>
        public static int CountCharactersFittingUtf8(string text, int maxBytes)
        {
            int count = Math.Min(text.Length, maxBytes);
            while (Encoding.UTF8.GetByteCount(text.Substring(0, count)) > maxBytes)
                count--;
            return count;
        }

        /// <summary>
        /// Null text contains nothing.
        /// </summary>
        public static bool Contains(string text, string value, StringComparison comparison)
        {
            return text != null && text.IndexOf(value, comparison) >= 0;
        }

        /// <summary>
        /// Reads hex digits in groups of charactersPerByte: "0A1B2C" with 2 gives 0x0A, 0x1B, 0x2C.
        /// </summary>
        public static byte[] FromBase16String(this string text, int charactersPerByte)
        {
            return SplitByCount(text, charactersPerByte).Select(x => Convert.ToByte(x, 16)).ToArray();
        }

        /// <summary>
        /// Reads hex bytes between separators: "C8-9E" with '-' gives 0xC8, 0x9E.
        /// </summary>
        public static byte[] FromBase16String(this string text, char separator)
        {
            return text.Split(separator).Select(x => Convert.ToByte(x, 16)).ToArray();
        }
    }
}
