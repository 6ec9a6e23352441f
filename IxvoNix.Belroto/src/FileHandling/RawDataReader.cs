using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace IxvoNix.Belroto.FileHandling
{
    /// <summary>
    /// Reads a drive's raw bytes one block after another from the address last set. A drive root
    /// such as "E:\" is opened as its raw volume (\\.\E:, which needs administrator rights and reads
    /// in whole sectors); any other name is read as an image file of the card.
    /// </summary>
    public class RawDataReader : IDisposable
    {
        private readonly FileStream _stream;

        public RawDataReader(string driveName)
        {
            var path = Regex.IsMatch(driveName, @"^[A-Za-z]:\\?$") ? @"\\.\" + driveName.Substring(0, 2) : driveName;
            // No buffering, so each read reaches the volume with the caller's whole-sector size.
            _stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 0);
        }

        public void SetAddress(long address)
        {
            _stream.Position = address;
        }

        /// <summary>
        /// The next count bytes; fewer only at the end of the drive.
        /// </summary>
        public async Task<byte[]> ReadAsync(int count)
        {
            var data = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = await _stream.ReadAsync(data, read, count - read);
                if (n == 0)
                {
                    Array.Resize(ref data, read);
                    break;
                }
                read += n;
            }
            return data;
        }

        public void Dispose()
        {
            _stream.Dispose();
        }
    }
}
