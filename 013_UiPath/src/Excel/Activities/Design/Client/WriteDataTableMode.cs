/*
 * Write modes: plain write, append, conditional append, or write with headers.
 */
namespace UiPath.Excel.Activities.Design.Client
{
    public enum WriteDataTableMode
    {
        WriteRange,
        AppendRange,
        AppendRangeIfTargetNotEmpty,
        WriteRangeAndHeaders
    }
}
