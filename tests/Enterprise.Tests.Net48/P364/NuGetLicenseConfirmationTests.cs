using System.Linq;
using Moq;
using UiPath.PackageExplorer.Core.Models.Interfaces;
using UiPath.PackageExplorer.UI.ViewModels;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Shared.Interfaces;
using Xunit;

namespace Enterprise.Tests.P364
{
    /// <summary>
    /// The licence confirmation window itself is WPF (not run here); its view model is plain.
    /// </summary>
    public class NuGetLicenseConfirmationTests
    {
        private static IPackageInfo Package(string id) => Mock.Of<IPackageInfo>(p => p.Id == id);

        [Fact]
        public void ViewModel_ListsThePackagesById_AndOpensALicenceLinkThroughTheLauncher()
        {
            var launcher = new Mock<IAppLauncherService>();
            var viewModel = new NuGetLicenseConfirmationViewModel(launcher.Object,
                new CommandFactory(Mock.Of<IAnalyticsProvider>()),
                new[] { Package("Zeta"), Package("Alpha"), Package("Mid") });

            Assert.Equal(new[] { "Alpha", "Mid", "Zeta" }, viewModel.Packages.Select(p => p.Id).ToArray());

            viewModel.OpenLinkCommand.Execute("https://licenses.example/mit");
            launcher.Verify(l => l.LaunchProcess("https://licenses.example/mit", true, null), Times.Once);
        }
    }
}
