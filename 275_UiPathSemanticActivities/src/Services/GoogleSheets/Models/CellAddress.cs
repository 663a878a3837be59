namespace UiPath.Semantic.Activities.Services.GoogleSheets.Models;

/// <summary>
/// A cell of a sheet by zero-based column and row.
/// </summary>
internal class CellAddress
{
    public CellAddress(int column, int row)
    {
        Column = column;
        Row = row;
    }

    public int Column { get; }

    public int Row { get; }

    /// <summary>
    /// The cell that many columns to the right and rows down.
    /// </summary>
    public CellAddress Offset(int columns, int rows) => new(Column + columns, Row + rows);
}
