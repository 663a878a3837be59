/*
 * Decides, for one project item, whether it needs to be validated at all.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;

namespace UiPath.Studio.Plugin.Workflow.Shared.Validation.Interfaces;

public interface IWorkflowValidationFilterService
{
    bool NeedsValidation(IProjectItem target);
}
