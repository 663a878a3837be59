namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// The type of a column's cells as the spreadsheet gives it, and the options of its dropdown.
/// </summary>
internal class DataTableCellTypeInfo
{
    public Type CellType { get; set; }

    public bool IsDropdown { get; set; }

    public string[] DropdownOptions { get; set; }
}
