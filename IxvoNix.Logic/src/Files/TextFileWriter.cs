/*
 * Writes text and raw byte blocks into one file that is truncated or created on open, while other
 * handles may still read and write it.
 */
using System;
using System.IO;

namespace IxvoNix.Logic.Files
{
    public class TextFileWriter : IDisposable
    {
        private readonly StreamWriter _writer;

        private TextFileWriter(string filepath)
        {
            var fileMode = File.Exists(filepath) ? FileMode.Truncate : FileMode.CreateNew;
            _writer = new StreamWriter(File.Open(filepath, fileMode, FileAccess.Write, FileShare.ReadWrite));
        }

        public static TextFileWriter Create(string filepath)
        {
            return new TextFileWriter(filepath);
        }

        public void WriteContents(string content)
        {
            if (!_writer.BaseStream.CanWrite)
                throw new ArgumentException("Unable to write to file stream.");

            _writer.Write(content);
        }

        /// <summary>
        /// These bytes go straight to the base stream, past StreamWriter's buffer, so text from
        /// earlier WriteContents calls can land after them unless it was flushed. To keep the bytes
        /// ahead of the text, call WriteHash first.
        /// </summary>
        public void WriteHash(byte[] hashBuffer)
        {
            if (!_writer.BaseStream.CanWrite)
                throw new ArgumentException("Unable to write to file stream.");

            _writer.BaseStream.Write(hashBuffer, 0, hashBuffer.Length);
        }

        public void Dispose()
        {
            try
            {
                _writer.Dispose();
            }
            catch (Exception) { }
        }
    }
}
