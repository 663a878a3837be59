using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Services;

namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

/// <summary>
/// The designer domain's side of the workflow file validation: validates one file as a job that
/// the other domain awaits or cancels.
/// </summary>
public interface IWorkflowFileValidatorServiceProxyClient
{
    AppDomainAwaitable<ItemValidationResult> Validate(string path, ValidationSettings validationSettings);
}
