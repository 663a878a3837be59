/*
 * Declares a contract that returns ErrorSource entries for a given workflow file path.
 */
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Validation;

public interface IBusinessWorkflowStructureValidatorService
{
    IEnumerable<ErrorSource> GetErrors(string filePath);
}
