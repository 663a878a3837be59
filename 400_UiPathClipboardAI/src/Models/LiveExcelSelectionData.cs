/*
 * Holds an Excel live selection taken from a UI node: the sheet, an optional file path and a
 * range. It counts as ready only once the range is non-null. Its display text shows the sheet and
 * range in bold on two lines.
 */
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.ClipboardAI.Models;

internal class LiveExcelSelectionData : ILiveSelectionData
{
    public LiveExcelSelectionData(IUiNodeX node, string? filePath, string sheetName, string? range)
    {
        Node = node;
        FilePath = filePath;
        SheetName = sheetName;
        Range = range;
    }

    public string? FilePath { get; }

    public string SheetName { get; }

    public string? Range { get; }

    public IUiNodeX Node { get; }

    public bool IsReadyToUse => Range != null;

    public string GetDisplayInformation()
    {
        return $"Sheet: {SheetName.ToBold()}{Environment.NewLine}Selected range: {Range.ToBold()}";
    }
}
