namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// The workbook, sheet and range of cells copied from Excel, as its link clipboard format names them.
/// </summary>
internal class ExcelLinkAddress
{
    public ExcelLinkAddress(string workbookPath, string sheetName, string range)
    {
        WorkbookPath = workbookPath;
        SheetName = sheetName;
        Range = range;
    }

    public string WorkbookPath { get; }

    public string SheetName { get; }

    public string Range { get; }
}
