/*
 * Copies one stream into another through a reusable buffer of bufferSize bytes, writing each chunk
 * before the next read so chunks stay in order. Every argument is checked before any I/O takes
 * place. The same cancellation token is passed to each read and write. The loop ends when
 * ReadAsync returns 0.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Common.Library
{
    public static class StreamExtensions
    {
        public static async Task CopyToAsync(this Stream source, Stream destination, int bufferSize, IProgress<long> progress = null, CancellationToken cancellationToken = default)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (!source.CanRead)
            {
                throw new ArgumentException("Has to be readable", nameof(source));
            }

            if (destination == null)
            {
                throw new ArgumentNullException(nameof(destination));
            }

            if (!destination.CanWrite)
            {
                throw new ArgumentException("Has to be writable", nameof(destination));
            }

            if (bufferSize < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(bufferSize));
            }

            var buffer = new byte[bufferSize];
            long totalBytesRead = 0;
            int bytesRead;

            while ((bytesRead = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false)) != 0)
            {
                await destination.WriteAsync(buffer, 0, bytesRead, cancellationToken).ConfigureAwait(false);
                totalBytesRead += bytesRead;
                // The reported value is the running total rather than the chunk size, so reads of
                // 4096 and then 1000 bytes report 4096 and then 5096. A null progress skips
                // reporting.
                progress?.Report(totalBytesRead);
            }
        }
    }
}
