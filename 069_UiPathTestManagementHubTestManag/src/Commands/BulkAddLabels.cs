/*
 * Bulk label-add command whose RemoveOtherLabels flag stays false unless a sender sets it.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class BulkAddLabels : BulkLabelsOperationBase
{
    public bool RemoveOtherLabels { get; set; } = false;
}
