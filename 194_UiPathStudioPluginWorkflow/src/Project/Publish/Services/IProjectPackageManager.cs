using System.Collections.Generic;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.Project.Publish.Services;

/// <summary>
/// The host's packager of projects, as the publish validation reads it: the files of the project
/// that its package carries.
/// </summary>
public interface IProjectPackageManager
{
    /// <summary>
    /// The paths of the project's files that go into its package; the excluded paths (none when
    /// null) are left out besides the project's own ignored files.
    /// </summary>
    IEnumerable<string> GetSourceFilePaths(IWorkflowProject project, IEnumerable<string> excludedPaths);
}
