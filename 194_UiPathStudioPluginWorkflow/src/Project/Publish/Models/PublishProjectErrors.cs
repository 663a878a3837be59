/*
 * Result codes of publish validation; Success is the first member, so it is also the default
 * value.
 */
namespace UiPath.Studio.Plugin.Workflow.Project.Publish.Models
{
    public enum PublishProjectErrors
    {
        Success,
        ProjectNameIsNullOrEmpty,
        ProjectNameIsTooLong,
        ProjectValidationCancelled,
        ProjectValidationError,
        ProjectValidationAnalyzerError,
        ProjectIsReadOnly
    }
}
