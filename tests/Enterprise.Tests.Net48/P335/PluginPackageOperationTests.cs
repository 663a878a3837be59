using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using UiPath.PackageExplorer.Core.Services;
using UiPath.PackageExplorer.Core.Services.Interfaces;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Shell.Plugins.Browser.Services;
using Xunit;
using Feed = Enterprise.Tests.P132.Feed;

namespace Enterprise.Tests.P335
{
    public class PluginPackageOperationTests
    {
        [Fact]
        public async Task A_plugin_update_installs_the_requested_packages_into_the_kinds_plugin_folder()
        {
            var temp = Path.Combine(Path.GetTempPath(), "p335-" + Guid.NewGuid().ToString("N"));
            try
            {
                var feed = Feed.Make(Path.Combine(temp, "feed"), ("App.Lib", "1.0.0", new[] { ("Dep.Lib", "[2.0.0, )") }), ("Dep.Lib", "2.0.0", new (string, string)[0]));
                var paths = Mock.Of<IPathConstants>(p => p.PluginsFolder == Path.Combine(temp, "plugins"));
                var licenses = Mock.Of<IPackagesLicensesValidator>(v => v.ValidatePackagesLicensesAsync(It.IsAny<System.Collections.Generic.IEnumerable<UiPath.NuGet.Package>>(), null, It.IsAny<CancellationToken>()) == Task.FromResult(true));
                var update = new PluginPackageOperationUpdate(new ProjectPackage[0], new[] { new ProjectPackage("App.Lib", "1.0.0") },
                    Feed.Service(feed).GetAllEnabled(), "Activities", (r, f, k) => new PluginPackageOperationBehavior(r, f, k, paths), new PackageInstaller(),
                    Mock.Of<IOutputLoggerService>(), Feed.Service(feed), new FileSystem(), Mock.Of<IBusyService>(), Mock.Of<IDispatcherService>(), Mock.Of<IMessageBoxService>(),
                    licenses, Mock.Of<IPackageDependenciesService>(), Mock.Of<ITelemetryProvider>());

                var result = await update.TryExecute(CancellationToken.None);

                Assert.True(result.Success);
                Assert.Equal("App.Lib 1.0.0", result.InstalledPackages.Select(p => $"{p.Id} {p.Version}").Single());
                Assert.True(Directory.Exists(Path.Combine(temp, "plugins", "Activities", "packages", "Dep.Lib", "2.0.0")));
            }
            finally
            {
                Directory.Delete(temp, true);
            }
        }
    }
}
