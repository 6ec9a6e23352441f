using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Common.Library
{
    /// <summary>
    /// Conversions between passwords held as SecureString and plain strings, and a content
    /// comparison of two SecureStrings.
    /// </summary>
    public static class SecureStringUtils
    {
        /// <summary>
        /// True when both hold the same characters; two nulls are equal, a null and a value are
        /// not.
        /// </summary>
        public static bool Compare(this SecureString first, SecureString second)
        {
            if (first == null || second == null)
            {
                return first == second;
            }

            if (first.Length != second.Length)
            {
                return false;
            }

            IntPtr firstPtr = IntPtr.Zero;
            IntPtr secondPtr = IntPtr.Zero;

            try
            {
                firstPtr = Marshal.SecureStringToGlobalAllocUnicode(first);
                secondPtr = Marshal.SecureStringToGlobalAllocUnicode(second);
                bool equal = true;

                // Every character is read, so the time taken does not tell where they differ.
                for (int i = 0; i < first.Length; i++)
                {
                    equal &= Marshal.ReadInt16(firstPtr, i * 2) == Marshal.ReadInt16(secondPtr, i * 2);
                }

                return equal;
            }
            finally
            {
                Free(firstPtr);
                Free(secondPtr);
            }
        }

        /// <summary>
        /// A SecureString with the characters of text; null gives an empty one.
        /// </summary>
        public static SecureString ToSecureString(this string text)
        {
            var secure = new SecureString();

            foreach (char c in text ?? string.Empty)
            {
                secure.AppendChar(c);
            }

            return secure;
        }

        /// <summary>
        /// The plain text of the SecureString; null gives null.
        /// </summary>
        public static string ToUnsafeString(this SecureString secure)
        {
            if (secure == null)
            {
                return null;
            }

            IntPtr ptr = IntPtr.Zero;

            try
            {
                ptr = Marshal.SecureStringToGlobalAllocUnicode(secure);
                return Marshal.PtrToStringUni(ptr, secure.Length);
            }
            finally
            {
                Free(ptr);
            }
        }

        /// <summary>
        /// Zeroes and frees a buffer made by SecureStringToGlobalAllocUnicode.
        /// </summary>
        private static void Free(IntPtr ptr)
        {
            if (ptr != IntPtr.Zero)
            {
                Marshal.ZeroFreeGlobalAllocUnicode(ptr);
            }
        }
    }
}
