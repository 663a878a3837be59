/*
 * Declares asynchronous, cancellable validation of one file path under given ValidationSettings,
 * producing an ItemValidationResult.
 */
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Validation
{
    public interface IWorkflowFileValidatorService
    {
        Task<ItemValidationResult> ValidateFileAsync(string filePath, ValidationSettings validationSettings, CancellationToken cancellationToken);
    }
}
