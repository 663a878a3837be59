/*
 * Converts a Studio error-details interface into a concrete GenericErrorDetails by copying its
 * activity id, file path, content, caption and documentation link.
 */
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Utilities;

internal static class ExtensionMethods
{
    public static GenericErrorDetails ToGenericErrorDetails(this IGenericErrorDetails errorDetails)
    {
        return new GenericErrorDetails(errorDetails.ActivityId, errorDetails.FilePath, errorDetails.Content, errorDetails.ContentCaption, errorDetails.DocumentationLink);
    }
}
