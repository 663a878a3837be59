/*
 * Cleans a workflow that is open in a designer: the activity tree is the designer model's current
 * root value rather than the file, so pruning edits that in-memory model, and saving goes through
 * the designer's own fast save to the relative path.
 */
using System.Activities;
using System.Reflection;

using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.ProjectCleanup;

internal class DesignerOpenedFileCleaner: FileCleaner, IDesignerOpenedFileCleaner
{
    private readonly IWorkflowDesigner _workflowDesigner;

    public DesignerOpenedFileCleaner(
        string relativeFilePath,
        IReadOnlyCollection<Assembly> activitiesAssemblies,
        IWorkflowDesigner workflowDesigner,
        IPerformanceLog performanceLog)
        : base(relativeFilePath, activitiesAssemblies, performanceLog)
    {
        _workflowDesigner = workflowDesigner;
    }

    protected override ActivityBuilder InitActivityBuilder()
    {
        return _workflowDesigner.GetModelService().Root.GetCurrentValue() as ActivityBuilder;

    }

    protected override void Save()
    {
        _workflowDesigner.FastSave(_relativeFilePath);
    }
}
