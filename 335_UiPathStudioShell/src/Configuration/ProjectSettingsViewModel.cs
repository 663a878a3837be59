using System;
using System.Threading.Tasks;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Shell.Configuration
{
    /// <summary>
    /// The project settings dialog's view model: the open project's name, folder and target framework,
    /// read when the dialog opens. Nothing is held past the dialog, so disposing releases nothing.
    /// </summary>
    public class ProjectSettingsViewModel : NotifyPropertyChangedImpl, IAsyncDisposable
    {
        public ProjectSettingsViewModel(IProjectService projectService)
        {
            var project = projectService.CurrentProject;
            ProjectName = project?.DisplayName;
            ProjectDirectory = project?.Directory;
            TargetFramework = project?.TargetFramework.ToString();
        }

        public string ProjectName { get; }

        public string ProjectDirectory { get; }

        public string TargetFramework { get; }

        public ValueTask DisposeAsync() => default;
    }
}
