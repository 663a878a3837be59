using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Enterprise.Tests.P221;
using NuGet.Configuration;
using UiPath.NuGet;
using UiPath.Shared;
using Xunit;

namespace Enterprise.Tests.P023
{
    public class PackageManagerTests
    {
        [Fact]
        public async Task InstallsThePackagesAndTheirDependenciesFromTheSourcesWithTheNearestFrameworksAssemblies()
        {
            using var temp = new TempFolder();
            var first = temp.Sub("first");
            var second = temp.Sub("second");
            Nupkg.Make(first, "App.Lib", "1.0.0", framework: "net5.0", dependencies: ("Dep.Lib", "[1.1.0, )"));
            Nupkg.Make(second, "Dep.Lib", "1.0.0", framework: "netstandard2.0");
            Nupkg.Make(second, "Dep.Lib", "1.2.0", framework: "netstandard2.0");
            Nupkg.Make(second, "Dep.Lib", "1.5.0", framework: "netstandard2.0");
            Nupkg.Make(second, "Old.Lib", "1.0.0", framework: "net461");
            var destination = Path.Combine(temp.Path, "install");

            var command = new InstallPackageCommand(TargetFramework.Net6, "Test", destination,
                new[] { new PackageSource(first), new PackageSource(second) },
                new[] { new Package("App.Lib", "1.0.0"), new Package("Missing.Lib", "1.0.0"), new Package("Old.Lib", "1.0.0") });
            var result = await new PackageManager().InstallPackages(command);

            // The lowest version that the dependency's range allows; no source has the missing package;
            // a package with only a .NET Framework library brings no assembly for .NET.
            Assert.Equal(new[] { new Package("App.Lib", "1.0.0"), new Package("Old.Lib", "1.0.0"), new Package("Dep.Lib", "1.2.0") }, result.Packages);
            Assert.Equal(destination, result.RootDestinationFolder);
            Assert.Equal(new[]
            {
                Path.Combine(destination, "App.Lib", "1.0.0", "lib", "net5.0", "App.Lib.dll"),
                Path.Combine(destination, "Dep.Lib", "1.2.0", "lib", "netstandard2.0", "Dep.Lib.dll"),
            }, result.Assemblies);
            Assert.All(result.Assemblies, path => Assert.True(File.Exists(path)));
            Assert.True(File.Exists(Path.Combine(destination, "App.Lib", "1.0.0", "App.Lib.nuspec")));
            Assert.False(Directory.Exists(Path.Combine(destination, "Dep.Lib", "1.5.0")));
        }

        [Fact]
        public async Task A_requested_package_that_a_dependency_needs_higher_is_a_downgrade_and_packages_that_need_each_other_a_cycle()
        {
            using var temp = new TempFolder();
            var feed = temp.Sub("feed");
            Nupkg.Make(feed, "App.Lib", "1.0.0", dependencies: ("Dep.Lib", "[2.0.0, )"));
            Nupkg.Make(feed, "Dep.Lib", "1.0.0");
            Nupkg.Make(feed, "Dep.Lib", "2.0.0");
            Nupkg.Make(feed, "Ping", "1.0.0", dependencies: ("Pong", "1.0.0"));
            Nupkg.Make(feed, "Pong", "1.0.0", dependencies: ("Ping", "1.0.0"));
            var command = new InstallPackageCommand(TargetFramework.Legacy, "Test", Path.Combine(temp.Path, "install"), new[] { new PackageSource(feed) },
                new[] { new Package("App.Lib", "1.0.0"), new Package("Dep.Lib", "[1.0.0]"), new Package("Ping", "1.0.0") });

            var result = await new PackageManager().Install(command);

            var downgrade = Assert.Single(result.Conflicts, c => c.IsDowngrade);
            Assert.Equal(new Package("Dep.Lib", "1.0.0"), downgrade.CausingPackage);
            Assert.Equal(new[] { new Package("App.Lib", "1.0.0"), new Package("Dep.Lib", "2.0.0") }, downgrade.AffectedPackages);
            Assert.Equal(new[] { "Ping", "Pong" }, Assert.Single(result.Conflicts, c => c.IsCycle).AffectedPackages.Select(p => p.Id));
            Assert.Equal(new[] { "App.Lib", "Dep.Lib", "Ping" }, result.Packages.Select(p => p.Package.Id));
        }
}
}
