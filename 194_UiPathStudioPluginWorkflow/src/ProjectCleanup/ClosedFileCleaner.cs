/*
 * Loads a workflow's activity tree from its file on disk through the XAML reader. After the base
 * class has pruned unavailable references and imports, it writes the tree back to the same
 * relative path. This is the cleaner used for workflows that no designer has open.
 */
using System.Activities;
using System.Reflection;

using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.ProjectCleanup;

internal class ClosedFileCleaner: FileCleaner, IClosedFileCleaner
{
    private readonly IWorkflowXamlReader _workflowXamlReader;
    private readonly IWorkflowXamlWriter _workflowXamlWriter;

    public ClosedFileCleaner(
        string relativeFilePath,
        IReadOnlyCollection<Assembly> activitiesAssemblies,
        IWorkflowXamlReader workflowXamlReader,
        IWorkflowXamlWriter workflowXamlWriter,
        IPerformanceLog performanceLog)
        : base(relativeFilePath, activitiesAssemblies, performanceLog)
    {
        _workflowXamlReader = workflowXamlReader;
        _workflowXamlWriter = workflowXamlWriter;
    }

    protected override ActivityBuilder InitActivityBuilder()
    {
        return _workflowXamlReader.LoadFromFile(_relativeFilePath);
    }

    protected override void Save()
    {
        _workflowXamlWriter.SaveToFile(_relativeFilePath, _activityBuilder);
    }
}
