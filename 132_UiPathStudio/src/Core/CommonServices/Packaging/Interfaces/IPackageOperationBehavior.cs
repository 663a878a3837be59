using System;
using System.Collections.Generic;
using UiPath.PackageExplorer.Core.Models.Interfaces;
using UiPath.Studio.Contracts.Packaging;

namespace UiPath.Studio.Core.CommonServices.Packaging.Interfaces
{
    /// <summary>
    /// What a package operation works for (a project, or the studio's plug-ins): the name its installs run under, the
    /// folder they install into and keep their cache in, the feeds they use (null: the enabled feeds), the packages
    /// already referenced, which packages are outside it, and how a package is named in the conflict dialogs.
    /// </summary>
    public interface IPackageOperationBehavior
    {
        string InstallCommandName { get; }

        string CacheDirectory { get; }

        Func<IEnumerable<IFeed>> GetFeeds { get; }

        IEnumerable<ProjectPackage> ReferencedPackages { get; }

        bool IsExternalPackage(ProjectPackage package);

        string FormatPackageName(ProjectPackage package);
    }
}
