namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// A range of a spreadsheet: its sheet and its local address (for example "A1:C4").
/// </summary>
internal class SheetRangeAddress
{
    public SheetRangeAddress(string sheetName, string address)
    {
        SheetName = sheetName;
        Address = address;
    }

    public string SheetName { get; }

    public string Address { get; }
}
