/*
 * Top-transaction limit; the values are codes, not counts (Twenty is 1).
 */
namespace UiPath.TestManagementHub.Heatmap.Abstractions.Enums;

public enum TopTransactionType
{
    All = 0,
    Twenty = 1,
    Ten = 2
}
