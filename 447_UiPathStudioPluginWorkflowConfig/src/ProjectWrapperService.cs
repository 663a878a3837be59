using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.ProjectItems;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using TargetFramework = UiPath.Shared.TargetFramework;

namespace UiPath.Studio.Plugin.Workflow.Configuration
{
    /// <summary>
    /// The workflow domain's view of the project that is open: the shell hands it the project on open (and null
    /// when it closes), and the domain's services read the project's settings, files and packages through it.
    /// Without a project, the settings are their defaults and the lists are empty.
    /// </summary>
    public class ProjectWrapperService : MarshalByRefServiceBase, IProjectWrapper, IProjectWrapperProxy
    {
        private static readonly string GlobalVariablesFile = Path.Combine(".project", "globalVariables.json");

        private IWorkflowProjectModel _project;

        public event System.EventHandler ProjectDependenciesChanged;

        /// <summary>Tells the listeners when the new project's packages differ from the previous project's.</summary>
        public void SetCurrentProject(IWorkflowProjectModel project)
        {
            var previousPackages = PackageKeys(_project);
            _project = project;
            if (!previousPackages.SequenceEqual(PackageKeys(project)))
            {
                ProjectDependenciesChanged?.Invoke(this, System.EventArgs.Empty);
            }
        }

        private static List<string> PackageKeys(IWorkflowProjectModel project)
            => (project?.ReferencedPackages ?? Enumerable.Empty<UiPath.Studio.Contracts.Packaging.ProjectPackage>())
                .Select(package => $"{package.Id}/{package.Version}")
                .OrderBy(key => key, System.StringComparer.OrdinalIgnoreCase)
                .ToList();

        /// <summary>The last busy state that the domain's designers reported for the project.</summary>
        public ProjectBusyState BusyState { get; private set; }

        public string ProjectPath => _project?.Directory;

        public OutputType OutputType => _project?.OutputType ?? default;

        public ProjectProfile ProjectProfile => _project?.ProjectProfile ?? default;

        public ExpressionLanguage ExpressionLanguage => _project?.ExpressionLanguage ?? default;

        public bool ModernBehavior => _project?.DesignOptions?.ModernBehavior ?? false;

        /// <summary>The project's packages (their own dependencies aren't known here).</summary>
        public IReadOnlyCollection<ParentDependency> Dependencies
            => (_project?.ReferencedPackages ?? Enumerable.Empty<UiPath.Studio.Contracts.Packaging.ProjectPackage>())
                .Select(package => new ParentDependency { Package = package })
                .ToList();

        public string GetProjectPath() => ProjectPath;

        public string GetProjectName() => _project?.DisplayName;

        public TargetFramework GetTargetFramework() => _project?.TargetFramework ?? default;

        public bool HasGlobalVariables() => _project?.Directory != null && File.Exists(Path.Combine(_project.Directory, GlobalVariablesFile));

        public void UpdateBusyState(ProjectBusyState busyState) => BusyState = busyState;

        /// <summary>The "projectId" of the project file; null without one.</summary>
        public string GetProjectId()
        {
            var filePath = _project?.FilePath;
            if (filePath == null || !File.Exists(filePath))
            {
                return null;
            }

            return (string)JObject.Parse(File.ReadAllText(filePath))["projectId"];
        }

        public OutputType GetOutputType() => OutputType;

        public ExpressionLanguage GetExpressionLanguage() => ExpressionLanguage;

        public bool GetModernBehavior() => ModernBehavior;

        public string GetExecutionInstallDirectory() => _project?.InternalProject?.ExecutionInstallDirectory;

        public async Task<IEnumerable<string>> GetAllProjectFiles()
        {
            if (_project?.Root == null)
            {
                return Enumerable.Empty<string>();
            }

            var files = await _project.Root.GetAllProjectItems(item => item.ProjectItemType == ProjectItemType.File);
            return files.Select(item => item.Location).ToList();
        }

        public Task<IReadOnlyList<string>> GetEntryPointWorkflows()
            => Task.FromResult<IReadOnlyList<string>>((_project?.InternalProject?.EntryPoints ?? new List<EntryPoint>()).Select(entryPoint => entryPoint.FilePath).ToList());

        public Task<IReadOnlyList<string>> GetReferencedAssemblies()
            => Task.FromResult<IReadOnlyList<string>>((_project?.ReferencedAssemblies ?? Enumerable.Empty<string>()).ToList());
    }
}
