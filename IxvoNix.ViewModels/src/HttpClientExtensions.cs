using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels
{
    /// <summary>
    /// Download of a file over HTTP into a stream, reporting progress as the fraction received.
    /// </summary>
    public static class HttpClientExtensions
    {
        private const int BUFFER_SIZE = 81920;

        /// <summary>
        /// Throws HttpRequestException when the server answers with an error status, so an error
        /// page is never written as the file. Progress is reported only when the server gives the
        /// content length.
        /// </summary>
        public static async Task DownloadAsync(this HttpClient client, string requestUri, Stream destination, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            using (HttpResponseMessage response = await client.GetAsync(requestUri, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
            {
                response.EnsureSuccessStatusCode();
                long? contentLength = response.Content.Headers.ContentLength;

                using (Stream download = await response.Content.ReadAsStreamAsync(cancellationToken))
                {
                    if (progress == null || !contentLength.HasValue || contentLength.Value <= 0)
                    {
                        await download.CopyToAsync(destination, cancellationToken);
                        return;
                    }

                    var buffer = new byte[BUFFER_SIZE];
                    long totalRead = 0;
                    int read;
                    while ((read = await download.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
                    {
                        await destination.WriteAsync(buffer, 0, read, cancellationToken);
                        totalRead += read;
                        progress.Report((float)totalRead / contentLength.Value);
                    }
                }
            }
        }
    }
}
