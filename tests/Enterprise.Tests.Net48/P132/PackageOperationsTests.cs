using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using NuGet.Frameworks;
using NuGet.Packaging;
using NuGet.Packaging.Core;
using NuGet.Versioning;
using UiPath.PackageExplorer.Core.Models.Interfaces;
using UiPath.PackageExplorer.Core.Services;
using UiPath.PackageExplorer.Core.Services.Interfaces;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Core.Services.Packaging;
using Xunit;

namespace Enterprise.Tests.P132
{
    /// <summary>A folder feed of packages with one library each (and their dependencies), and the feed service that serves it.</summary>
    internal static class Feed
    {
        public static string Make(string folder, params (string Id, string Version, (string Id, string Range)[] Dependencies)[] packages)
        {
            Directory.CreateDirectory(folder);
            foreach (var package in packages)
            {
                var builder = new PackageBuilder { Id = package.Id, Version = NuGetVersion.Parse(package.Version), Description = package.Id };
                builder.Authors.Add("Someone");
                builder.DependencyGroups.Add(new PackageDependencyGroup(NuGetFramework.Parse("net461"),
                    package.Dependencies.Select(d => new PackageDependency(d.Id, VersionRange.Parse(d.Range)))));
                builder.Files.Add(new PhysicalPackageFile(new MemoryStream(new byte[] { 1, 2, 3 })) { TargetPath = $"lib/net461/{package.Id}.dll" });
                using (var stream = File.Create(Path.Combine(folder, $"{package.Id}.{package.Version}.nupkg")))
                {
                    builder.Save(stream);
                }
            }

            return folder;
        }

        public static IFeedService Service(string folder)
        {
            var feed = new Mock<IFeed>();
            feed.SetupGet(f => f.Source).Returns(folder);
            feed.SetupGet(f => f.Name).Returns("local");
            return Mock.Of<IFeedService>(s => s.GetAllEnabled() == new[] { feed.Object });
        }
    }

    public class PackageOperationsTests
    {
        [Fact]
        public async Task A_project_restore_installs_its_packages_from_the_feeds_and_keeps_them_with_their_assemblies()
        {
            var temp = Path.Combine(Path.GetTempPath(), "p132-" + Guid.NewGuid().ToString("N"));
            try
            {
                var feed = Feed.Make(Path.Combine(temp, "feed"), ("App.Lib", "1.0.0", new[] { ("Dep.Lib", "[1.0.0, )") }), ("Dep.Lib", "1.0.0", new (string, string)[0]));
                var project = new Mock<IProject>();
                project.SetupGet(p => p.DisplayName).Returns("Invoices");
                project.SetupGet(p => p.LocalDataDirectory).Returns(Path.Combine(temp, ".local"));
                project.SetupGet(p => p.ReferencedPackages).Returns(new[] { new ProjectPackage("App.Lib", "1.0.0"), new ProjectPackage("Missing.Lib", "1.0.0") });
                List<ProjectPackage> references = null, installed = null;
                project.Setup(p => p.SetReferences(It.IsAny<IEnumerable<ProjectPackage>>())).Callback<IEnumerable<ProjectPackage>>(r => references = r.ToList());
                project.Setup(p => p.SetInstalledPackages(It.IsAny<IEnumerable<ProjectPackage>>())).Callback<IEnumerable<ProjectPackage>>(a => installed = a.ToList());
                var dependencies = new Mock<IPackageDependenciesService>();

                await new PackageOperationRestore(new PackageInstaller(), Feed.Service(feed), Mock.Of<IOutputLoggerService>(), new FileSystem(),
                    Mock.Of<IDispatcherService>(), Mock.Of<IBusyService>(), Mock.Of<IPackagesLicensesValidator>(), project.Object, Mock.Of<IMessageBoxService>(),
                    dependencies.Object, () => null, Mock.Of<ITelemetryProvider>()).Execute(CancellationToken.None);

                var app = references.Single(r => r.Id == "App.Lib");
                Assert.True(app.IsValid);
                Assert.True(File.Exists(Assert.Single(app.Assemblies)));
                Assert.False(references.Single(r => r.Id == "Missing.Lib").IsValid);
                Assert.Equal(new[] { "App.Lib", "Dep.Lib" }, installed.Select(p => p.Id));
                Assert.True(File.Exists(Path.Combine(temp, ".local", PackageOperationBase.RestoredPackagesCacheFileName)));
                dependencies.Verify(d => d.PublishRestoredLibraries(It.Is<IReadOnlyDictionary<string, string>>(r => r["Dep.Lib"] == "1.0.0")));
            }
            finally
            {
                Directory.Delete(temp, true);
            }
        }
    }
}
