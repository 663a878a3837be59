using System.IO.Abstractions;
using Shouldly;
using UiPath.Service.Api;
using UiPath.Studio.App.Publish;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.App.URL;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Tests;
using Xunit;

namespace Enterprise.Tests.P288
{
    /// <summary>
    /// The base's mocks of the window, window-state, icon, theme and dialog contracts name WPF types
    /// (PresentationFramework, PresentationCore), which Mono doesn't have: Moq can't build them here, so
    /// this runs only where WPF loads.
    /// </summary>
    public class ShellMinimalMocksTests : ShellMinimalMocksTest
    {
        [Fact(Skip = "Needs WPF, which Mono doesn't have (see the class comment).")]
        public void Container_hands_out_the_shell_mocks_and_the_real_plumbing()
        {
            RegisterServices();

            _serviceLocator.ResolveType<ISourceControlService>().ShouldBeSameAs(_sourceControlService.Object);
            _serviceLocator.ResolveType<IMessageBoxService>().ShouldBeSameAs(_messageBoxService.Object);
            // The mock registered after the real file system is the one handed out.
            _serviceLocator.ResolveType<IFileSystem>().ShouldBeSameAs(_fileSystemMock.Object);

            _serviceLocator.ResolveType<IUrlService>().ShouldBeOfType<DevelopmentUrlService>();
            _serviceLocator.ResolveNamed<IProjectVersionService>("Library").ShouldBeOfType<ProjectVersionService>();
            _serviceLocator.ResolveNamed<IProjectVersionService>("Tests").ShouldBeNull();
            _serviceLocator.ResolveType<IStudioAgentOperations>().ShouldBeSameAs(_serviceLocator.ResolveType<IStudioOperations>());
        }
    }
}
