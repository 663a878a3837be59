/*
 * Packing contract. GetCurrentVersion reads a project's version from its path, and PackProject
 * takes that version, a destination folder, publish settings and package sources, then returns a
 * ProjectVersion.
 */
using UiPath.CommandLine.Core.Arguments.Package;
using UiPath.Studio.Contracts.Publish;
using UiPath.Project;
using UiPath.Studio.Contracts.Packaging;
using UiPath.CommandLine.Core.Arguments;

namespace UiPath.CommandLine.Core.Services;
public interface IPackService : IService<PackOptions>
{
    Task<ProjectVersion> PackProject(string projectPath,
                                     ProjectVersion currentVersion,
                                     string destinationFolder,
                                     PublishSettings settings,
                                     IEnumerable<PackageSourceInfo> packageSources);
    ProjectVersion GetCurrentVersion(string projectPath);
}
