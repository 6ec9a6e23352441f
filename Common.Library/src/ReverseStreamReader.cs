using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Common.Library
{
    /// <summary>
    /// Reads the UTF-8 lines of a seekable stream from the last line to the first, reading only
    /// the end of the file that is needed, so the newest entries of a long log come cheaply. A
    /// line break at the very end does not count as an empty last line. Disposing closes the
    /// stream.
    /// </summary>
    public class ReverseStreamReader : IDisposable
    {
        private const int BUFFER_SIZE = 4096;

        private readonly Stream _stream;
        private readonly byte[] _buffer = new byte[BUFFER_SIZE];
        private long _bufferStart;
        private int _bufferLength;
        private long _position;

        public ReverseStreamReader(Stream stream)
        {
            _stream = stream;
            _position = stream.Length;

            if (ReadByteBackward() != '\n')
            {
                _position = stream.Length;
            }
        }

        /// <summary>
        /// The line before the previous one returned, without its line break; null once the start
        /// of the stream has been passed.
        /// </summary>
        public string ReadLine()
        {
            if (_position <= 0)
            {
                return null;
            }

            var reversed = new List<byte>();
            int value;

            while ((value = ReadByteBackward()) >= 0 && value != '\n')
            {
                reversed.Add((byte)value);
            }

            reversed.Reverse();
            string line = Encoding.UTF8.GetString(reversed.ToArray());

            return line.TrimEnd('\r').TrimStart('\uFEFF');
        }

        public void Dispose()
        {
            _stream.Dispose();
        }

        /// <summary>
        /// The byte just before the current position, moving the position back over it; -1 at the
        /// start of the stream.
        /// </summary>
        private int ReadByteBackward()
        {
            if (_position <= 0)
            {
                return -1;
            }

            if (_position - 1 < _bufferStart || _position - 1 >= _bufferStart + _bufferLength)
            {
                _bufferStart = Math.Max(0, _position - BUFFER_SIZE);
                _bufferLength = (int)(_position - _bufferStart);
                _stream.Seek(_bufferStart, SeekOrigin.Begin);

                int read = 0;

                while (read < _bufferLength)
                {
                    int count = _stream.Read(_buffer, read, _bufferLength - read);

                    if (count == 0)
                    {
                        break;
                    }

                    read += count;
                }

                _bufferLength = read;
            }

            _position--;
            return _buffer[_position - _bufferStart];
        }
    }
}
