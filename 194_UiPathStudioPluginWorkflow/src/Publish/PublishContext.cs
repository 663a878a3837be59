using System.IO.Abstractions;
using UiPath.Activities.Contracts;
using UiPath.Studio.App.Publish.Services;
using UiPath.Studio.ProjectPackager.Publish.Models;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.App.Validation;

namespace UiPath.Studio.Plugin.Workflow.Publish
{
    /// <summary>
    /// Bundles the state of one publish run: the project, its publish settings, UI flags, and a
    /// validator built here over the injected file system.
    /// </summary>
    internal class PublishContext : IPublishContext
    {
        public IWorkflowProjectModel Project { get; }
        public ProjectPublishSettings Model { get; }
        public PublishUiSettings UiSettings { get; }
        public PublishSettingsValidator Validator { get; }
        /// <summary>
        /// The delegate takes only the three run-specific values; the constructor's IFileSystem
        /// parameter is not part of it.
        /// </summary>
        public delegate IPublishContext Factory(IWorkflowProjectModel project, ProjectPublishSettings projectPublishSettings, PublishUiSettings publishUiSettings);
        
        public PublishContext(IWorkflowProjectModel project, ProjectPublishSettings projectPublishSettings, PublishUiSettings publishUiSettings,
            IFileSystem fileSystem)
        {
            Project = project;
            Model = projectPublishSettings;
            UiSettings = publishUiSettings;
            // Each context gets its own validator instance.
            Validator = new PublishSettingsValidator(fileSystem);
        }
    }
}
