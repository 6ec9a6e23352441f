// Stand-in for the platform part of Xamarin.Essentials (its off-device build throws on these calls): the members the phone app calls, answered from the host's device state.
// The classes sit in the app's namespace IXVONIX, so the app's unqualified calls bind to them ahead of
// `using Xamarin.Essentials`; the package's own types (Location, NetworkAccess, the exceptions) are used as they are.
using System;
using System.Collections.Concurrent;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace IXVONIX
{
    public static class Connectivity
    {
        private static NetworkAccess? stated;

        /// <summary>What the host states for the device; unstated, Internet while the host has a network interface up.</summary>
        public static NetworkAccess NetworkAccess
        {
            get => stated ?? (NetworkInterface.GetIsNetworkAvailable() ? NetworkAccess.Internet : NetworkAccess.None);
            set => stated = value;
        }
    }

    public static class Geolocation
    {
        private static Location lastKnown;

        /// <summary>The device's position (its GPS) as the host gives it; null while location is switched off.</summary>
        public static Location Fix { get; set; }

        /// <summary>The last position a fresh fix delivered; null before the first one.</summary>
        public static Task<Location> GetLastKnownLocationAsync()
        {
            return Task.FromResult(lastKnown);
        }

        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            if (Fix == null)
                return Task.FromException<Location>(new FeatureNotEnabledException("Location services are not enabled on device."));
            lastKnown = new Location(Fix) { Timestamp = DateTimeOffset.UtcNow };
            return Task.FromResult(lastKnown);
        }
    }

    public static class AppInfo
    {
        /// <summary>The installed package's id and version name, as the host installed it.</summary>
        public static string PackageName { get; set; }

        public static string VersionString { get; set; }

        /// <summary>Opens the app's settings screen: Android hands "package:&lt;id&gt;" to the settings app.</summary>
        public static void ShowSettingsUI()
        {
            Launcher.OpenAsync("package:" + PackageName);
        }
    }

    public static class VersionTracking
    {
        public static string CurrentVersion => AppInfo.VersionString;
    }

    public static class Launcher
    {
        /// <summary>The host's other apps: they receive each address the app opens.</summary>
        public static Action<Uri> OpenedBy { get; set; }

        public static Task OpenAsync(string uri)
        {
            if (string.IsNullOrWhiteSpace(uri)) throw new ArgumentNullException(nameof(uri));
            var address = new Uri(uri);
            if (OpenedBy == null) throw new InvalidOperationException("No app on this host opens " + uri);
            OpenedBy(address);
            return Task.CompletedTask;
        }
    }

    public static class Preferences
    {
        private static readonly ConcurrentDictionary<string, string> Values = new ConcurrentDictionary<string, string>();

        public static void Set(string key, string value)
        {
            Values[key] = value;
        }
    }
}
