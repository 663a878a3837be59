/*
 * Converts between composite activity ids and plain platform id strings. A null input gives null
 * in both directions.
 */
namespace UiPath.Shared.Workflow;

public static class CompositeActivityIdExtensions
{
    public static string GetPlatformId(this CompositeActivityId id) => id?.Id;

    public static CompositeActivityId GetCompositeId(
        this UiPath.Studio.Analyzer.Models.IWorkflowElement element) =>
        CompositeActivityIdFactory.FromPlatformId(element?.Id);
}
