using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Enterprise.Tests.P221;
using NuGet.Configuration;
using NuGet.Frameworks;
using NuGet.Packaging;
using NuGet.Packaging.Core;
using NuGet.Versioning;
using UiPath.NuGet;
using UiPath.Service.Core;
using UiPath.Shared;
using Xunit;

namespace Enterprise.Tests.P332
{
    public class ProjectInstallerTests
    {
        /// <summary>Writes a process package: its project file under content, depending on the given package.</summary>
        internal static string MakeProcess(string folder, string id, string version, string dependency, bool mustRestoreAll = false)
        {
            var builder = new PackageBuilder { Id = id, Version = NuGetVersion.Parse(version), Description = id };
            builder.Authors.Add("Someone");
            builder.DependencyGroups.Add(new PackageDependencyGroup(NuGetFramework.Parse("net6.0"),
                new[] { new PackageDependency(dependency, VersionRange.Parse("1.0.0")) }));
            var projectJson = $"{{\"name\":\"{id}\",\"mustRestoreAllDependencies\":{(mustRestoreAll ? "true" : "false")}}}";
            builder.Files.Add(new PhysicalPackageFile(new MemoryStream(Encoding.UTF8.GetBytes(projectJson))) { TargetPath = "content/project.json" });
            var path = Path.Combine(folder, $"{id}.{version}.nupkg");
            using var stream = File.Create(path);
            builder.Save(stream);
            return path;
        }

        private static InstallProjectCommand Command(TempFolder temp, string processFeed, string otherFeed, string id = "Invoice") =>
            new InstallProjectCommand(new Package(id, "1.0.0"),
                new ProjectPackageSources(new[] { new PackageSource(processFeed, "processes") }, new[] { new PackageSource(otherFeed, "libraries") }),
                Path.Combine(temp.Path, "installed"))
            {
                TargetFramework = TargetFramework.Net6,
                IncludeConfiguredSources = false,
            };

        [Fact]
        public async Task InstallsTheProcessFromItsFeedAndItsDependenciesFromTheOthers()
        {
            using var temp = new TempFolder();
            var processes = temp.Sub("processes");
            var libraries = temp.Sub("libraries");
            MakeProcess(processes, "Invoice", "1.0.0", "Helpers.Lib");
            Nupkg.Make(libraries, "Helpers.Lib", "1.0.0", framework: "net6.0");
            var command = Command(temp, processes, libraries);

            var items = await new ProjectInstaller(new PackageManager(), null).Install(command);

            Assert.Equal(Path.Combine(temp.Path, "installed", "Invoice", "1.0.0", "content"), items.ProjectFolder);
            Assert.Equal("Invoice", items.NuGetPackage.PackageId);
            Assert.True(items.InstallResult.Success);
            Assert.Equal(new[] { new Package("Helpers.Lib", "1.0.0") }, items.InstallResult.Packages);
            Assert.True(File.Exists(Path.Combine(items.ProjectFolder, "project.json")));
            Assert.True(File.Exists(Path.Combine(command.DestinationFolder, ".success")));
            Assert.True(ProjectInstaller.IsInstalled(command));
        }

        [Fact]
        public async Task AFailedDependencyFailsTheInstallOnlyWhenTheProjectAsksForAFullRestore()
        {
            using var temp = new TempFolder();
            var processes = temp.Sub("processes");
            var libraries = temp.Sub("libraries");
            MakeProcess(processes, "Invoice", "1.0.0", "Helpers.Lib", mustRestoreAll: true);
            MakeProcess(processes, "Payroll", "1.0.0", "Helpers.Lib");
            // The process feed serves only the process itself, so the dependency is found nowhere.
            Nupkg.Make(processes, "Helpers.Lib", "1.0.0", framework: "net6.0");
            var installer = new ProjectInstaller(new PackageManager(), null);

            var fullRestore = Command(temp, processes, libraries);
            await Assert.ThrowsAsync<Exception>(() => installer.Install(fullRestore));
            Assert.True(File.Exists(Path.Combine(fullRestore.DestinationFolder, ".fail")));
            Assert.False(ProjectInstaller.IsInstalled(fullRestore));

            var partial = Command(temp, processes, libraries, "Payroll");
            var items = await installer.Install(partial);
            Assert.False(items.InstallResult.Success);
            Assert.True(ProjectInstaller.IsInstalled(partial));
        }
    }
}
