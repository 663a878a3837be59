/*
 * Stands in for the configuration service with a version that does nothing. It is never available,
 * its flag is off and unnamed, and its configuration call returns default.
 */
namespace UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.ConfigureActivity.Services;

public
#nullable enable
class AutomaticActivityConfigurationServiceNoOps : UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.ConfigureActivity.Interfaces.IAutomaticActivityConfigurationService, UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces.IWithObservableAvailability, UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces.IUnderFeatureFlag
{
    public bool IsAvailable { get => default; }
    /// <summary>
    /// No shown code raises this event, so subscribers are never notified.
    /// </summary>
    public event System.EventHandler<System.EventArgs>? AvailabilityChanged;
    /// <summary>
    /// Because the return type is a Task, default here is a null reference, not a completed task
    /// carrying a null result.
    /// </summary>
    public System.Threading.Tasks.Task<UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.ConfigureActivity.Models.AutoConfigureActivityResult?> ConfigureActivity(System.Activities.ActivityBuilder activityBuilder, System.Activities.Activity activityToBeConfigured, System.Activities.Presentation.Model.ModelItem activityModelItem, string workflowName) => default;
    public bool IsFeatureFlagEnabled { get => default; }
    public string? FeatureFlag { get => default; }
}
