/*
 * Declares a cancellable validation that returns validity together with its ErrorSource
 * collection.
 */
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Validation;

public interface IWorkflowFileValidator
{
    Task<(bool Valid, IReadOnlyCollection<ErrorSource> ErrorSources)> Validate(CancellationToken ct);
}
