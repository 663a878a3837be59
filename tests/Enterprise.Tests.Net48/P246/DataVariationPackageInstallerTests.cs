using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using NuGet.Packaging.Core;
using NuGet.Protocol.Core.Types;
using NuGet.Versioning;
using UiPath.Activities.Contracts;
using PackageInfo = UiPath.PackageExplorer.Core.Models.PackageInfo;
using UiPath.PackageExplorer.Core.Models.Interfaces;
using UiPath.PackageExplorer.Core.Services;
using UiPath.PackageExplorer.Core.Services.Interfaces;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Core.Services.Packaging;
using UiPath.Studio.Plugin.Workflow.Testing.DataVariation.Services;
using Xunit;

namespace Enterprise.Tests.P246
{
    public class DataVariationPackageInstallerTests
    {
        private sealed class Setup
        {
            public List<IEnumerable<ProjectPackage>> Updates { get; } = new List<IEnumerable<ProjectPackage>>();
            public bool? UpdateResult { get; set; } = true;
            public Mock<IProject> Project { get; } = new Mock<IProject>();

            public DataVariationPackageInstallerService Service(params string[][] feeds)
            {
                Project.Setup(p => p.TargetFramework).Returns(TargetFramework.Windows);
                var projectService = Mock.Of<IProjectService>(s => s.CurrentProject == Project.Object);
                var searchServices = feeds.Select(versions => (IPackageSearchService)Feed(versions)).ToList();
                var index = Mock.Of<ISearchServiceIndex>(i => i.GetAllDependenciesSearchService() == new AllDependenciesSearchService(searchServices));
                var update = new Mock<IPackageOperationUpdateService>();
                update.Setup(u => u.TryExecute(It.IsAny<IEnumerable<ProjectPackage>>(), It.IsAny<CancellationToken?>()))
                    .Returns((IEnumerable<ProjectPackage> packages, CancellationToken? _) =>
                    {
                        Updates.Add(packages.ToList());
                        return Task.FromResult<(bool?, IEnumerable<ProjectPackage>)>((UpdateResult, packages));
                    });
                return new DataVariationPackageInstallerService(projectService, () => update.Object, index);
            }

            private static ISingleFeedSearchService Feed(string[] versions)
            {
                var feed = new Mock<ISingleFeedSearchService>();
                feed.Setup(f => f.GetPackageVersionsAsync("Testing.Activities", TargetFramework.Windows, true, It.IsAny<CancellationToken>()))
                    .ReturnsAsync(versions.Select(v => (IPackageInfo)new PackageInfo(
                        PackageSearchMetadataBuilder.FromIdentity(new PackageIdentity("Testing.Activities", NuGetVersion.Parse(v))).Build(),
                        TargetFramework.Windows, null)).ToList());
                return feed.Object;
            }
        }

        [Fact]
        public async Task The_newest_stable_or_preview_version_up_to_the_studio_replaces_the_project_reference()
        {
            var setup = new Setup();
            setup.Project.Setup(p => p.ReferencedPackages).Returns(new[] { new ProjectPackage("Testing.Activities", "20.0.0"), new ProjectPackage("Excel", "2.0.0") });
            var service = setup.Service(new[] { "23.4.0", "21.10.0", "1.0.0" }, new[] { "22.4.0-preview.1", "22.4.0-preview", "22.4.0-beta" });
            var failed = false;

            await service.AddPackageReferenceInCurrentProject(new Package("Testing.Activities", "21.0.0"), () => true, _ => failed = true, includePreRelease: true);

            var packages = setup.Updates.Single().ToList();
            Assert.Equal(new[] { "Excel", "Testing.Activities" }, packages.Select(p => p.Id));
            Assert.Equal("22.4.0-preview", packages[1].Version);
            Assert.Equal(RuntimeBehavior.NotSet, packages[1].RuntimeBehavior);
            Assert.False(failed);
        }

        [Fact]
        public async Task No_candidate_asks_the_caller_and_a_failed_update_is_reported()
        {
            var setup = new Setup();
            setup.Project.Setup(p => p.ReferencedPackages).Returns(new ProjectPackage[0]);
            var notFound = 0;
            await setup.Service(new[] { "1.0.0", "30.0.0" })
                .AddPackageReferenceInCurrentProject(new Package("Testing.Activities", "2.0.0"), () => ++notFound > 0, _ => true, true);
            Assert.Equal(1, notFound);
            Assert.Empty(setup.Updates);

            setup.UpdateResult = false;
            IEnumerable<ProjectPackage> failedPackages = null;
            await setup.Service(new[] { "2.1.0" })
                .AddPackageReferenceInCurrentProject(new Package("Testing.Activities", "2.0.0"), () => true, p => (failedPackages = p) != null, true);
            Assert.Equal("2.1.0", failedPackages.Single().Version);
        }

        [Fact]
        public async Task Nothing_happens_without_an_open_project()
        {
            var service = new DataVariationPackageInstallerService(Mock.Of<IProjectService>(), () => throw new InvalidOperationException(), Mock.Of<ISearchServiceIndex>());

            await service.AddPackageReferenceInCurrentProject(new Package("Testing.Activities", "1.0.0"), () => throw new InvalidOperationException(), _ => true);
        }
    }
}
