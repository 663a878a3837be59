using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Interfaces.Errors;

namespace UiPath.Studio.Workflow.Shared.Validation.Interfaces;

/// <summary>
/// The shell process's view of the workflow designers' errors: a file's current errors, and a notice when they change.
/// </summary>
public interface IDesignersErrorShellEndpoint
{
    event EventHandler<ErrorsChangedEventArgs> ErrorsChanged;

    Task<IEnumerable<ErrorSource>> GetErrorsAsync(string filePath);
}
