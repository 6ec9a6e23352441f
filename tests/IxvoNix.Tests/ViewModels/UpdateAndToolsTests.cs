using System;
using System.Reflection;
using System.Threading.Tasks;
using IxvoNix.Core.Updater;
using IxvoNix.ViewModels.Concrete;
using Xunit;

namespace IxvoNix.Tests.ViewModels
{
    /// <summary>
    /// The update check and the tools' download against GitHub's release API as the web-services
    /// stand-in serves it; the setting points them at it.
    /// </summary>
    public class UpdateAndToolsTests : IDisposable
    {
        private static readonly string WebServices = Environment.GetEnvironmentVariable("IXVONIX_WEBSERVICES_URL") ?? "http://127.0.0.1:5080/";

        private readonly Assembly _testHost = Assembly.GetEntryAssembly();

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(GitHubApiAddress.SETTING, null);
            Assembly.SetEntryAssembly(_testHost);
        }

        [Theory]
        [InlineData("newer/", true)]
        [InlineData("current/", false)]
        public async Task UpdateCheckComparesTheLatestReleaseWithTheProgramsVersion(string server, bool newer)
        {
            // The check reads the version of the entry assembly, which is the program when it runs.
            Assembly.SetEntryAssembly(Assembly.Load("IxvoNix"));
            Environment.SetEnvironmentVariable(GitHubApiAddress.SETTING, WebServices + server);

            Assert.Equal(newer, await new UpdateChecker().CheckUpdate());
        }

        [Fact]
        public async Task ToolDownloadTakesTheExecutableOfTheLatestRelease()
        {
            Environment.SetEnvironmentVariable(GitHubApiAddress.SETTING, WebServices);

            var release = await ToolsViewModel.GetRepositoryInformationPacket(new Uri(ToolsViewModel.WIZNET_REPOSITORY_ADDRESS));

            Assert.Equal("https://github.com/Wiznet/WIZnet-S2E-Tool-GUI/releases/download/V1.5.6/WIZnet-S2E-Tool-GUI.exe", ToolsViewModel.FindExecutableAssetUrl(release).ToString());
        }
    }
}
