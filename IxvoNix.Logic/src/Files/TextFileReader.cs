/*
 * Opens an existing file for shared reading and returns its text from a chosen byte offset to the
 * end. A missing file throws ArgumentException at Create rather than at the first read.
 */
using System;
using System.IO;

namespace IxvoNix.Logic.Files
{
    public class TextFileReader : IDisposable
    {
        private readonly StreamReader _reader;

        private TextFileReader(string filepath)
        {
            if (!File.Exists(filepath))
                throw new ArgumentException("Specified file does not exist.");

            _reader = new StreamReader(File.Open(filepath, FileMode.Open, FileAccess.Read, FileShare.Read));
        }

        public static TextFileReader Create(string filepath)
        {
            return new TextFileReader(filepath);
        }

        public string ReadContents(int skipBytes = 0)
        {
            if (!_reader.BaseStream.CanRead)
                throw new ArgumentException("Unable to read from file stream.");

            // skipBytes counts raw bytes, not characters, from the start of the file, so a binary
            // header in front of the text can be stepped over.
            _reader.BaseStream.Seek(skipBytes, SeekOrigin.Begin);
            return _reader.ReadToEnd();
        }

        public void Dispose()
        {
            try
            {
                _reader.Dispose();
            }
            catch (Exception) { }
        }
    }
}
