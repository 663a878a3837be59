/*
 * Defines the contract for configuring an activity automatically. Through its base interfaces it
 * also exposes availability, an availability-change event and a feature flag.
 */
namespace UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.ConfigureActivity.Interfaces;

public
#nullable enable
interface IAutomaticActivityConfigurationService : UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces.IWithObservableAvailability, UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces.IUnderFeatureFlag
{
    /// <summary>
    /// The result is nullable, so callers must handle a null outcome.
    /// </summary>
    System.Threading.Tasks.Task<UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.ConfigureActivity.Models.AutoConfigureActivityResult?> ConfigureActivity(System.Activities.ActivityBuilder activityBuilder, System.Activities.Activity activityToBeConfigured, System.Activities.Presentation.Model.ModelItem activityModelItem, string workflowName);
}
