using System;

namespace IxvoNix.Core.Updater
{
    /// <summary>
    /// Addresses of GitHub's API as the update check and the tools ask them. The setting
    /// IXVONIX_GITHUB_API_URL, read only here, points them at another server (the stand-in on this
    /// machine): the address keeps its path and query under that base. Unset, the address stays as
    /// written.
    /// </summary>
    public static class GitHubApiAddress
    {
        public const string SETTING = "IXVONIX_GITHUB_API_URL";

        public static string Of(string address)
        {
            string server = Environment.GetEnvironmentVariable(SETTING);
            if (string.IsNullOrEmpty(server))
            {
                return address;
            }

            return server.TrimEnd('/') + new Uri(address).PathAndQuery;
        }
    }
}
