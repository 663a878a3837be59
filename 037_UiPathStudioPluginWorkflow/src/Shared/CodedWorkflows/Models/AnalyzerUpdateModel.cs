/*
 * Immutable progress snapshot: processed item count against total item count, set once in the
 * constructor.
 */
namespace UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows.Models;

public class AnalyzerUpdateModel
{
    public int ProcessedItems { get; }
    public int AllItems { get; }

    public AnalyzerUpdateModel(int processedItems, int allItems)
    {
        ProcessedItems = processedItems;
        AllItems = allItems;
    }
}
