using System.Collections.Generic;
using System.IO.Abstractions.TestingHelpers;
using Moq;
using UiPath.Service.Api;
using UiPath.Studio.App.Desktop;
using UiPath.Studio.App.Publish;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.App.URL;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Shared.Interfaces;
using UiPath.Studio.Shared.Utilities;
using Xunit;

namespace Enterprise.Tests.P200
{
    /// <summary>The plumbing that the shell's container registers (part 288's shell mocks base).</summary>
    public class ShellPlumbingTests
    {
        [Fact]
        public void Copy_strategy_copies_the_folder_tree_and_keeps_files_unless_told_to_overwrite()
        {
            var fileSystem = new MockFileSystem(new Dictionary<string, MockFileData>
            {
                [@"/src/project.json"] = new MockFileData("new"),
                [@"/src/Sub/Main.xaml"] = new MockFileData("main"),
                [@"/dst/project.json"] = new MockFileData("old"),
            });
            var strategy = new DefaultCopyProjectFolderStrategy(fileSystem);

            Assert.Throws<System.IO.IOException>(() => strategy.Copy("/src", "/dst", false));
            strategy.Copy("/src", "/dst", true);

            Assert.Equal("new", fileSystem.File.ReadAllText("/dst/project.json"));
            Assert.Equal("main", fileSystem.File.ReadAllText("/dst/Sub/Main.xaml"));
        }

        [Fact]
        public void Icon_rule_takes_none_a_web_address_or_an_existing_file()
        {
            var rule = new IconValidationRules(new MockFileSystem(new Dictionary<string, MockFileData> { ["/icons/a.png"] = new MockFileData("") }))
                .WithArguments("Icon");
            bool Valid(string icon) => rule.ApplyRule(new Dictionary<string, object> { ["Icon"] = icon }).IsValid;

            Assert.True(Valid(""));
            Assert.True(Valid("https://icons.example/a.png"));
            Assert.True(Valid("/icons/a.png"));
            Assert.False(Valid("/icons/missing.png"));
        }

        [Fact]
        public void Url_service_opens_help_links_under_the_help_address()
        {
            var launcher = new Mock<IAppLauncherService>();
            var previous = UrlHelper.HelpBaseUrl;
            UrlHelper.HelpBaseUrl = "https://help.example/";
            try
            {
                new DevelopmentUrlService(launcher.Object).OpenDocumentation("studio/docs/governance");
            }
            finally
            {
                UrlHelper.HelpBaseUrl = previous;
            }

            launcher.Verify(l => l.LaunchProcess("https://help.example/studio/docs/governance", true, null, false));
        }

        [Fact]
        public void Named_registrations_resolve_by_name_and_the_studio_proxy_serves_the_agent_operations()
        {
            using var locator = new ServiceLocatorAutofac();
            locator.RegisterNamedType<IProjectVersionService, ProjectVersionService>("Library");

            Assert.IsType<ProjectVersionService>(locator.ResolveNamed<IProjectVersionService>("Library"));
            Assert.Null(locator.ResolveNamed<IProjectVersionService>("Tests"));
            Assert.IsAssignableFrom<IStudioAgentOperations>(StudioOperationsProxyFactory.Create());
        }

        [Fact]
        public void A_registration_with_named_parameters_is_made_from_the_services_registered_under_those_names()
        {
            using var locator = new ServiceLocatorAutofac();
            locator.RegisterNamedType<IProjectVersionService, ProjectVersionService>("Library");
            locator.RegisterNamedType<IPart, LibraryPart>("Library");
            locator.RegisterNamedTypeWithParameters<IComposite, Composite, IProjectVersionService, IPart>("Lib", "Library", "Library");

            var composite = (Composite)locator.ResolveNamed<IComposite>("Lib");

            Assert.IsType<ProjectVersionService>(composite.Versions);
            Assert.IsType<LibraryPart>(composite.Part);
            Assert.Same(composite, locator.ResolveNamed<IComposite>("Lib"));
        }

        public interface IPart
        {
        }

        public interface IComposite
        {
        }

        public sealed class LibraryPart : IPart
        {
        }

        public sealed class Composite : IComposite
        {
            public Composite(IProjectVersionService versions, IPart part)
            {
                Versions = versions;
                Part = part;
            }

            public IProjectVersionService Versions { get; }

            public IPart Part { get; }
        }
    }
}
