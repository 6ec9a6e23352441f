// Stand-in for Xam.Plugin.Media (not served here): CrossMedia, its options and MediaFile as FeedbackPage calls them, over a picture file the host gives.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        /// <summary>The device's camera and gallery. The host sets it; by default there is no picture (no camera, and a pick is cancelled).</summary>
        public static MediaImplementation Current { get; set; } = new MediaImplementation(null);
    }

    /// <summary>
    /// Camera and gallery over one picture file: the camera "takes" it (a copy is saved under the
    /// options' Directory in the temporary folder, as the camera saves a new file), the gallery
    /// hands it out as it is. Without a picture both return null, as when the user cancels. The
    /// picture is not resized or recompressed.
    /// </summary>
    public sealed class MediaImplementation
    {
        private readonly string picture;

        public MediaImplementation(string picture)
        {
            this.picture = picture;
        }

        public bool IsCameraAvailable => picture != null && File.Exists(picture);

        public bool IsTakePhotoSupported => true;

        public bool IsPickPhotoSupported => true;

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            if (!IsCameraAvailable) return Task.FromResult<MediaFile>(null);
            string folder = Path.Combine(Path.GetTempPath(), "Pictures", options.Directory ?? "");
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + Path.GetExtension(picture));
            File.Copy(picture, path);
            return Task.FromResult(new MediaFile(path));
        }

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options)
        {
            return Task.FromResult(picture != null && File.Exists(picture) ? new MediaFile(picture) : null);
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Medium, MaxWidthHeight }

    public enum CameraDevice { Rear }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public bool SaveToAlbum { get; set; }
        public int CompressionQuality { get; set; }
        public int CustomPhotoSize { get; set; }
        public PhotoSize PhotoSize { get; set; }
        public int? MaxWidthHeight { get; set; }
        public CameraDevice DefaultCamera { get; set; }
    }

    public sealed class MediaFile : IDisposable
    {
        private bool disposed;

        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream()
        {
            if (disposed) throw new ObjectDisposedException(nameof(MediaFile));
            return File.OpenRead(Path);
        }

        public void Dispose()
        {
            disposed = true;
        }
    }
}
