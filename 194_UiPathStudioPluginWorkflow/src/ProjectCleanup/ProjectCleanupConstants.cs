/*
 * Holds the performance log name shared by the project cleanup code.
 */
namespace UiPath.Studio.Plugin.Workflow.ProjectCleanup;

internal static class ProjectCleanupConstants
{
    internal static readonly string ProjectCleanupPerformanceLog = "ProjectCleanupPerformanceLog";
}
