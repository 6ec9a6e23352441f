using System;
using System.Linq;
using System.Text;

namespace IxvoNix.Core
{
    /// <summary>
    /// Represents plain ASCII text storage.
    /// </summary>
    public static class StandardLabelTranslator
    {
        /// <summary>
        /// Bytes 0 and 255 end the label, so a label stops at the first zero or erased byte.
        /// </summary>
        private static readonly Func<byte, bool> characterIsInValidRange = x => x > 0 && x < 255;
        /// <summary>
        /// Translates read data from a device containing a plain ASCII text into an actual string.
        /// </summary>
        /// <param name="data">Raw data recived from a device.</param>
        /// <param name="blockSize">Size of a buffer the text is stored in on a device.</param>
        /// <param name="startingIndex">Starting index of the string buffer</param>
        /// <returns>Label containing ASCII characters.</returns>
        public static string Translate(byte[] data, int blockSize = 16, int startingIndex = 1)
        {
            // Throws if data holds fewer than startingIndex + blockSize bytes; with defaults it
            // needs at least 17.
            byte[] labelData = new byte[blockSize];
            Array.Copy(data, startingIndex, labelData, 0, blockSize);
            labelData = labelData.TakeWhile(characterIsInValidRange).ToArray();
            // Trailing spaces used as padding on the device are removed.
            return Encoding.UTF8.GetString(labelData).Trim();
        }

        public static string Translate(byte[] firstBlock, byte[] secondBlock, int blockSize = 16, int startingIndex = 1)
        {
            // Joins the two block payloads into one buffer before cutting at the terminator, so a
            // label may span both blocks.
            byte[] labelData = new byte[blockSize * 2];
            Array.Copy(firstBlock, startingIndex, labelData, 0, blockSize);
            Array.Copy(secondBlock, startingIndex, labelData, blockSize, blockSize);

            labelData = labelData.TakeWhile(characterIsInValidRange).ToArray();
            return Encoding.UTF8.GetString(labelData).Trim();
        }

        /// <summary>
        /// Translates string into ASCII data of size <paramref name="size"/>
        /// </summary>
        public static byte[] Translate(string data, int size)
        {
            // The result is always exactly size bytes: shorter text is zero padded, longer text is
            // cut.
            byte[] buffer = new byte[size];
            if (data != null)
            {
                // Cuts by bytes, not characters, so a multi-byte UTF-8 character can be split at
                // the end.
                byte[] copiedText = Encoding.UTF8.GetBytes(data).Take(size).ToArray();
                Array.Copy(copiedText, 0, buffer, 0, copiedText.Length);
            }

            return buffer.ToArray();
        }

        public static byte[] Translate(string data)
        {
            return Translate(data, 32);
        }

        public static void TranslateCopy(string data, int blockSize, params byte[][] blocks)
        {
            int segments = 0;
            // Example: blockSize 16 with two blocks encodes up to 32 bytes, bytes 0 to 15 into the
            // first block and 16 to 31 into the second.
            int length = blockSize * blocks.Length;
            byte[] translatedData = Translate(data, length);
            foreach (var block in blocks)
            {
                Array.Copy(translatedData, segments, block, 0, blockSize);
                segments += blockSize;
            }
        }

        public static void TranslateCopy(string data, int blockSize, int startingIndex = 0, params byte[][] blocks)
        {
            int segments = 0;
            int length = blockSize * blocks.Length;
            byte[] translatedData = Translate(data, length);
            foreach (var block in blocks)
            {
                // Each block needs at least startingIndex + blockSize bytes.
                Array.Copy(translatedData, segments, block, startingIndex, blockSize);
                segments += blockSize;
            }
        }
    }
}
