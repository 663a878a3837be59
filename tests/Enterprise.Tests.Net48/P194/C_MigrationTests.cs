using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using UiPath.PackageExplorer.Core.Models.Interfaces;
using UiPath.PackageExplorer.Core.Services;
using UiPath.Shared;
using UiPath.Studio.Analytics.Operations;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Plugin.Workflow.Wizards.ImportWorkflow.Models;
using UiPath.Studio.Plugin.Workflow.Wizards.ImportWorkflow.Services;
using Xunit;

namespace Enterprise.Tests.P194
{
    /// <summary>Project migration: each package of the project moves to a version that the new target framework offers.</summary>
    public class C_MigrationTests
    {
        private readonly MigrateProjectOperation _operation = new MigrateProjectOperation();
        private readonly List<ISearchVersionsInfo> _searches = new List<ISearchVersionsInfo>();
        private readonly Dictionary<string, string[]> _feed = new Dictionary<string, string[]>
        {
            ["A"] = new[] { "1.3.1", "1.3.4", "1.4.0", "1.1.0" },
            ["B"] = new[] { "2.0.0", "3.0.0" },
            ["C"] = new[] { "4.0.0" },
            ["D"] = new[] { "not a version" },
        };

        [Fact]
        public async Task A_package_keeps_its_version_when_offered_else_takes_the_highest_patch_of_the_next_version_else_keeps_it_and_is_reported_missing()
        {
            var resolver = Resolver();
            resolver.NewTargetFramework = TargetFramework.Windows;
            resolver.IsPrereleaseIncluded = true;

            var packages = (await resolver.RetrieveCompatiblePackagesAsync(new[]
            {
                new ProjectPackage("A", "1.2.0", RuntimeBehavior.Exact),
                new ProjectPackage("B", "2.0.0"),
                new ProjectPackage("C", "5.0.0"),
            })).ToList();

            Assert.Equal(new[] { "A 1.3.4", "B 2.0.0", "C 5.0.0" }, packages.Select(p => $"{p.Id} {p.Version}"));
            Assert.Equal(RuntimeBehavior.Exact, packages[0].RuntimeBehavior);
            Assert.Equal(new[] { "C" }, _operation.MissingPackages);
            Assert.All(_searches, s => Assert.True(((VersionsSearchParams)s).TargetFramework == TargetFramework.Windows && s.IsPrereleaseIncluded && s.Feed == null));
        }

        [Fact]
        public async Task A_package_whose_versions_cannot_be_read_keeps_its_version_and_its_error_reported()
        {
            var packages = await Resolver().RetrieveCompatiblePackagesAsync(new[] { new ProjectPackage("D", "1.0.0"), new ProjectPackage("B", "3.0.0") });

            Assert.Equal(new[] { "D 1.0.0", "B 3.0.0" }, packages.Select(p => $"{p.Id} {p.Version}"));
            Assert.Contains(_operation.Errors, e => e.StartsWith("package D"));
            Assert.Null(await Resolver().RetrieveCompatiblePackagesAsync(null));
        }

        private IMigratedPackageVersionResolver Resolver()
        {
            var versions = new Mock<IPackageVersionsService>();
            versions.Setup(v => v.SearchVersionsAsync(It.IsAny<ISearchVersionsInfo>(), It.IsAny<CancellationToken>()))
                .Returns((ISearchVersionsInfo search, CancellationToken _) =>
                {
                    _searches.Add(search);
                    return Task.FromResult(_feed[search.PackageId].Select(Package));
                });
            return new MigratedPackageVersionResolver(versions.Object, new Telemetry(_operation));
        }

        private static IPackageInfo Package(string version) => Mock.Of<IPackageInfo>(p => p.Version == version);

        private sealed class Telemetry : IMigrationTelemetryService
        {
            public Telemetry(MigrateProjectOperation operation) => MigrateProjectOperation = operation;

            public MigrateProjectOperation MigrateProjectOperation { get; }

            public void Start()
            {
            }

            public Task FinishAsync(UiPath.Studio.Contracts.ValidationOperationResult result) => Task.CompletedTask;
        }
    }
}
