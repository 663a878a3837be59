/*
 * Validation states numbered from 0 for Valid to 4 for Error; ChildWarning is 1, Warning 2 and
 * ChildInvalid 3.
 */
namespace UiPath.Studio.Plugin.Workflow.Validation
{
    public enum ActivityValidationState
    {
        Valid,
        ChildWarning,
        Warning,
        ChildInvalid,
        Error
    }
}
