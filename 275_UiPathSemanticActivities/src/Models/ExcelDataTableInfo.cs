using System.Data;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// Ties a DataTable to its Excel process, its window, and the selection and write addresses.
/// </summary>
internal class ExcelDataTableInfo : IDataTableDetectionData
{
    public IUiNodeX Node { get; set; }

    public int ProcessId { get; set; }

    public int WindowHandle { get; set; }

    public string SelectionAddress { get; set; }

    public string WriteAddress { get; set; }

    public DataTable DataTable { get; set; }

    /// <summary>
    /// The cell type of each column, by column name (null where the spreadsheet gave none).
    /// </summary>
    public Dictionary<string, DataTableCellTypeInfo> CellTypes { get; set; }
}
