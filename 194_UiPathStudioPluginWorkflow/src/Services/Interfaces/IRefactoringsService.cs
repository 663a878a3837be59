using UiPath.Platform.Triggers;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

/// <summary>
/// The workflow refactorings that the loaded activity packages offer: trigger refactorings (two
/// versions), creating invoke-workflow activities, and remapping the file references of an open
/// workflow.
/// </summary>
public interface IRefactoringsService : IActivitiesServiceLoader
{
    bool HasTriggerSupportV2 { get; }

    bool HasInvokeWorkflowSupport { get; }

    ITriggerRefactoring GetTriggerRefactoringInstance();

    ITriggerRefactoring2 GetTriggerRefactoringInstanceV2();

    InvokeWorkflowRefactoring GetInvokeWorkflowRefactoring();

    /// <summary>The type of the invoke-workflow activity; null when no package offers one.</summary>
    Type GetInvokeWorkflowActivityType();

    /// <summary>Points the file references in the open workflow from each old relative path to its new one.</summary>
    void RemapFileReferencesInDesigner(string workflowId, Dictionary<string, string> changedRelativePaths);

    /// <summary>Replaces the workflow's write-line activities by an invoke of the given workflow; false when nothing was replaced.</summary>
    bool ReplaceWriteLinesWithInvoke(string workflowId, string invokedWorkflowPath);
}
