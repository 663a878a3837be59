using System.IO;
using UiPath.PackageExplorer.Core.Models.Interfaces;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Core.CommonServices.Packaging.Interfaces;

namespace UiPath.Studio.Shell.Plugins.Browser.Services;

/// <summary>
/// The package operations of a kind of plug-in: they run under the kind's name, install into its folder of the
/// plug-ins folder from the feeds given; every package is external (there is no project).
/// </summary>
internal class PluginPackageOperationBehavior : IPackageOperationBehavior
{
    public delegate PluginPackageOperationBehavior Factory(IEnumerable<ProjectPackage> referencedPackages, Func<IEnumerable<IFeed>> getFeeds, string pluginKind);

    public PluginPackageOperationBehavior(IEnumerable<ProjectPackage> referencedPackages, Func<IEnumerable<IFeed>> getFeeds, string pluginKind,
        IPathConstants pathConstants)
    {
        ReferencedPackages = referencedPackages;
        GetFeeds = getFeeds;
        InstallCommandName = pluginKind;
        CacheDirectory = Path.Combine(pathConstants.PluginsFolder, pluginKind);
    }

    public string InstallCommandName { get; }

    public string CacheDirectory { get; }

    public Func<IEnumerable<IFeed>> GetFeeds { get; }

    public IEnumerable<ProjectPackage> ReferencedPackages { get; }

    public bool IsExternalPackage(ProjectPackage package) => true;

    public string FormatPackageName(ProjectPackage package) => $"{package.Id} {package.Version}".TrimEnd();
}
