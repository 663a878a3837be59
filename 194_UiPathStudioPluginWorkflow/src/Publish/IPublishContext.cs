/*
 * State shared by the publish wizard pages: the UI settings, the settings validator, the publish
 * settings model and the project being published.
 */
using UiPath.Studio.App.Publish.Services;
using UiPath.Studio.ProjectPackager.Publish.Models;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.App.Validation;

namespace UiPath.Studio.Plugin.Workflow.Publish
{
    internal interface IPublishContext
    {
        PublishUiSettings UiSettings { get; }
        PublishSettingsValidator Validator { get; }
        ProjectPublishSettings Model { get; }
        IWorkflowProjectModel Project { get; }
    }
}
