/*
 * Holds the user's choices from the extract-as-library dialog. The view model fills it on OK, and
 * its init-only properties fix the values after creation.
 */
using UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary.Models;

internal record ExtractAsLibraryOptions
{
    public bool IncludeTestCases { get; init; }
    public bool PublishAndInstall { get; init; }
    public bool AlterWorkflows { get; init; }
    public bool SetExecutionTemplates { get; init; }
    public bool DeleteReplacedWorkflows { get; init; }
    public ExtractAsLibraryReplacingMode ReplacingMode { get; init; }
}
