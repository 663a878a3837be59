namespace UiPath.Semantic.Activities.Services.GoogleSheets.Models;

/// <summary>
/// A block of cells: Start is its first cell; Stop is one column and one row past its last cell,
/// so a single cell has Stop = Start.Offset(1, 1) and Stop.Column - Start.Column is its width.
/// </summary>
internal class SheetsRange
{
    /// <summary>
    /// The sheet, where the address named one ("Sheet1!A1:B2"); else null.
    /// </summary>
    public string SheetName { get; set; }

    public CellAddress Start { get; set; }

    public CellAddress Stop { get; set; }
}
