/*
 * Turns a string into the lowercase hexadecimal MD5 of its UTF-8 bytes, which is always 32
 * characters, and compares a string against a stored hash of that form.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace IxvoNix.Core.DataIO.FileHandlers
{
    public static class Hashing
    {
        public static string Get(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hashBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                StringBuilder sb = new StringBuilder();

                for (int i = 0; i < hashBytes.Length; i++)
                {
                    // "x2" writes two hex digits per byte and keeps leading zeros, so 0x0A becomes
                    // "0a".
                    sb.Append(hashBytes[i].ToString("x2"));
                }
                return sb.ToString();
            }
        }

        public static bool Verify(string input, string hash)
        {
            string inputHash = Get(input);
            // Ignoring case lets a stored hash written in uppercase hex still match.
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;
            
            return comparer.Compare(inputHash, hash) == 0;
        }
    }
}
