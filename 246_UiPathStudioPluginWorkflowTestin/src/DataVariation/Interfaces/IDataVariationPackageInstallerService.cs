/*
 * Declares how a package reference is added to the open project, with callbacks for when no
 * suitable version exists or when installation fails.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Activities.Contracts;
using UiPath.Studio.Contracts.Packaging;

namespace UiPath.Studio.Plugin.Workflow.Testing.DataVariation.Interfaces;

public interface IDataVariationPackageInstallerService
{
    Task AddPackageReferenceInCurrentProject(
        Package packageReference,
        Func<bool> onPackageNotFound,
        Func<IEnumerable<ProjectPackage>, bool> onPackageFailedToInstall,
        bool includePreRelease = false);
}
