using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using NuGet.Configuration;
using UiPath.Shared;

namespace UiPath.NuGet
{
    /// <summary>
    /// The package sources of the NuGet settings in use, and the install command of a project.
    /// </summary>
    public static class UiPathUtils
    {
        /// <summary>
        /// The folder that the robot installs processes into (the default packages folder).
        /// </summary>
        public static string ConfiguredPackagesFolder => InstallPackageCommand.DefaultPackagesFolder;

        /// <summary>
        /// The sources of the user's and the machine-wide NuGet configuration files, enabled or not.
        /// </summary>
        public static IEnumerable<PackageSource> GetConfiguredSources() =>
            new PackageSourceProvider(Utils.DefaultSettings()).LoadPackageSources().ToList();

        /// <summary>
        /// Installs a project's packages from the given feeds into the "packages" folder of the project;
        /// with includeConfiguredSources, the enabled sources of the NuGet settings follow the given ones.
        /// </summary>
        public class ConfigurationInstallPackageCommand : InstallPackageCommand
        {
            public ConfigurationInstallPackageCommand(TargetFramework? targetFramework, string projectName, string projectFolder,
                IEnumerable<PackageSource> sources, IEnumerable<Package> packages, bool includeConfiguredSources)
                : base(targetFramework ?? TargetFramework.Legacy, projectName, Path.Combine(projectFolder, "packages"),
                    WithConfiguredSources(sources ?? Enumerable.Empty<PackageSource>(), includeConfiguredSources),
                    packages ?? Enumerable.Empty<Package>())
            {
                ProjectFolder = projectFolder;
            }

            /// <summary>The same for the legacy framework, from the given feeds alone.</summary>
            public ConfigurationInstallPackageCommand(string projectName, string projectFolder, IEnumerable<PackageSource> sources, IEnumerable<Package> packages)
                : this(null, projectName, projectFolder, sources, packages, includeConfiguredSources: false)
            {
            }

            public string ProjectFolder { get; }

            public CancellationToken CancellationToken { get; set; }

            private static IEnumerable<PackageSource> WithConfiguredSources(IEnumerable<PackageSource> sources, bool includeConfiguredSources)
            {
                var given = sources.ToList();
                return includeConfiguredSources
                    ? given.Concat(GetConfiguredSources().Where(s => s.IsEnabled && given.All(g => g.Source != s.Source)))
                    : given;
            }
        }
    }
}
