// Stand-in for the packager's publish events (part 335, the shell, listens to them): the publish
// service raises PreviewPublishCompleted before it shows its own message (a listener that shows
// one of its own sets Handled), then PublishCompleted. A NuGet publish's result carries the inner
// result: the publish message and the built package. Also the publish settings services that a
// designer plug-in derives from and implements (part 037).
using System;
using UiPath.Shared;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.ProjectPackager.Packager.Models;

namespace UiPath.Studio.ProjectPackager.Publish.Services.Interfaces
{
    public interface IPublishEventsService
    {
        event EventHandler<PublishCompletedArgs> PublishCompleted;

        /// <summary>Raised with PublishCompleted, for listeners that do asynchronous work (installing the package).</summary>
        event AsyncEventHandler<PublishCompletedArgs> PublishCompletedAsync;

        event AsyncEventHandler<PreviewPublishCompletedArgs> PreviewPublishCompleted;

        /// <summary>Raised when a publish starts.</summary>
        event EventHandler PublishExecuting;

        /// <summary>Raised when the user confirms the publish wizard.</summary>
        event EventHandler PublishConfirmed;

        /// <summary>Raised when the user closes the publish wizard without publishing.</summary>
        event EventHandler PublishCanceled;
    }

    public class PublishCompletedArgs : EventArgs
    {
        public bool Success { get; set; }

        public IPublishSettings Settings { get; set; }

        public object Result { get; set; }
    }

    public class PreviewPublishCompletedArgs : EventArgs
    {
        public PreviewPublishCompletedArgs(PublishCompletedArgs completedArgs)
        {
            CompletedArgs = completedArgs;
        }

        public PublishCompletedArgs CompletedArgs { get; }

        public string Details { get; set; }

        public bool Handled { get; set; }
    }

    public interface INugetPublishResult
    {
        NugetPublishInnerResult InnerResult { get; }
    }

    public class NugetPublishInnerResult
    {
        public string PublishMessage { get; set; }

        public BuildPackageResult PackResult { get; set; }

        /// <summary>The project that was published.</summary>
        public UiPath.Project.IWorkflowProject WorkflowProject { get; set; }
    }
}

namespace UiPath.Studio.ProjectPackager.Publish.Services
{
    using System.Threading.Tasks;
    using UiPath.Studio.Contracts;
    using UiPath.Studio.ProjectPackager.Publish.Models;

    /// <summary>The publish settings of a project, from the defaults that a publish starts with; null when the user cancels.</summary>
    public interface IProjectPublishSettingsService
    {
        Task<ProjectPublishSettings> GetSettings(IPublishSettings defaultSettings, IProject project);
    }

    /// <summary>The designer's own adjustments of a project's publish settings before the user sees them.</summary>
    public interface IPublishSettingsService
    {
        Task UpdateSettings(ProjectPublishSettings settings, IPublishSettings defaultSettings, IProject project);
    }

    /// <summary>Keeps the publish feeds of the settings up to date (the designer implements it).</summary>
    public interface IPublishSettingsFeedUpdater
    {
    }

    /// <summary>The base of a publish settings service: the project's version rule and the feed updater it works with.</summary>
    public abstract class PublishSettingsService
    {
        protected PublishSettingsService(IProjectVersionService projectVersionService, IPublishSettingsFeedUpdater publishSettingsFeedUpdater)
        {
            ProjectVersionService = projectVersionService;
            PublishSettingsFeedUpdater = publishSettingsFeedUpdater;
        }

        protected IProjectVersionService ProjectVersionService { get; }

        protected IPublishSettingsFeedUpdater PublishSettingsFeedUpdater { get; }
    }
}
