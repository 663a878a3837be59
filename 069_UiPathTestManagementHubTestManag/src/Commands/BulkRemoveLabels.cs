/*
 * Bulk label-removal command whose RemoveAllLabels flag stays false unless a sender sets it.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class BulkRemoveLabels : BulkLabelsOperationBase
{
    public bool RemoveAllLabels { get; set; } = false;
}
