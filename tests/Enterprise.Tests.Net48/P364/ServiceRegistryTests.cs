using Moq;
using UiPath.PackageExplorer.UI.Behaviors;
using UiPath.PackageExplorer.UI.Configuration;
using UiPath.PackageExplorer.UI.ViewModels.Interfaces;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Shared.Interfaces;
using Xunit;

namespace Enterprise.Tests.P364
{
    public class ServiceRegistryTests
    {
        [Fact]
        public void Register_ResolvesTransientsAnewAndSingletonsOnce_AndHandsTheLauncherToHyperlinks()
        {
            using (var locator = new ServiceLocatorAutofac())
            {
                ServiceRegistry.Register(locator);
                var launcher = Mock.Of<IAppLauncherService>();
                locator.RegisterInstance(launcher);

                Assert.NotSame(locator.ResolveType<IPackageExplorerViewModel>(), locator.ResolveType<IPackageExplorerViewModel>());
                Assert.Same(locator.ResolveType<IProjectPackageExplorerFactory>(), locator.ResolveType<IProjectPackageExplorerFactory>());
                Assert.Same(launcher, HyperlinkNavigateBehavior.AppLauncherServiceFunc());
            }
        }
    }
}
