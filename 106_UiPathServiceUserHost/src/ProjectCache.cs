/*
 * Reads and caches the input arguments and picture-in-picture settings of installed packages,
 * keyed by the path of each package's project file. Entries are never removed, so each project
 * file is parsed at most once per instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UiPath.NuGet;
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Service.Api;
using UiPath.Service.Core.Properties;
using UiPath.Shared;

namespace UiPath.Service.UserHost
{
    public class ProjectCache
    {
        private readonly Dictionary<string, ProjectDetails> _cache = new Dictionary<string, ProjectDetails>();
        private readonly WorkflowProjectRepository _workflowReader = new WorkflowProjectRepository(null);

        private static string PackagesFolder => UiPathUtils.ConfiguredPackagesFolder;

        /// <summary>
        /// Checks that a package is installed. Doesn't guarantee that the package is published.
        /// </summary>
        public bool IsInstalled(Package package) => ProjectUtils.IsInstalled(package, PackagesFolder);

        /// <summary>
        /// Returns the project argument and load settings configured for the package.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Thrown if the project is not installed</exception>
        public ProjectDetails GetProjectDetails(Package package)
        {
            // The install check runs before the cache lookup, so a package removed after caching
            // still throws.
            if (!ProjectUtils.IsInstalled(package, PackagesFolder))
            {
                throw new InvalidOperationException(string.Format(Resources.ProcessService_ProcessNotInstalled, package.Id));
            }
            var path = ProjectUtils.GetProjectJsonPath(package, PackagesFolder);
            return _cache.GetOrAdd(path, _ => GetProjectDetailsCore(path));
        }

        private ProjectDetails GetProjectDetailsCore(string path)
        {
            var project = _workflowReader.OpenProjectFromText(File.ReadAllText(path), path, true);
            // Missing arguments or inputs give an empty schema array. A project that starts in PiP
            // targets the background session; any other project targets the console.
            return new ProjectDetails(project.Arguments?.Input?.Select(MapArgument).ToArray() ?? System.Array.Empty<InputArgumentSchema>(),
                project.RuntimeOptions.ReadyForPiP,
                project.RuntimeOptions.StartsInPiP ? Models.TargetSession.Background : Models.TargetSession.Console);
        }

        /// <summary>
        /// Keeps only the name, the type, the required flag and whether a default exists.
        /// </summary>
        private static InputArgumentSchema MapArgument(ProjectInArgument argument) =>
            new InputArgumentSchema(argument.Name, argument.Type, argument.Required, argument.HasDefault);
    }
}
