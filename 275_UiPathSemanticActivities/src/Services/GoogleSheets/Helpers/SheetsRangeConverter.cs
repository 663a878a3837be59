using System.Text;
using System.Text.RegularExpressions;
using UiPath.Semantic.Activities.Services.GoogleSheets.Models;

namespace UiPath.Semantic.Activities.Services.GoogleSheets.Helpers;

/// <summary>
/// Reads and writes A1 addresses ("B3", "A3:H16", "Sheet1!$A$1:$C$2") as ranges.
/// </summary>
internal static class SheetsRangeConverter
{
    private static readonly Regex CellPattern = new(@"^\$?([A-Za-z]+)\$?([0-9]+)$");

    public static SheetsRange FromString(string address)
    {
        if (string.IsNullOrWhiteSpace(address))
        {
            throw new ArgumentException("The range address is empty.", nameof(address));
        }

        string sheetName = null;
        var separator = address.LastIndexOf('!');

        if (separator >= 0)
        {
            sheetName = address.Substring(0, separator).Trim('\'');
            address = address.Substring(separator + 1);
        }

        var cells = address.Split(':');

        if (cells.Length > 2)
        {
            throw new FormatException($"'{address}' is not a range address.");
        }

        var start = ParseCell(cells[0]);
        var last = cells.Length == 2 ? ParseCell(cells[1]) : start;

        return new SheetsRange
        {
            SheetName = sheetName,
            Start = start,
            Stop = last.Offset(1, 1)
        };
    }

    public static string ToString(SheetsRange range)
    {
        var address = CellToString(range.Start);
        var last = range.Stop.Offset(-1, -1);

        if (last.Column != range.Start.Column || last.Row != range.Start.Row)
        {
            address += ":" + CellToString(last);
        }

        return range.SheetName == null ? address : $"{range.SheetName}!{address}";
    }

    private static CellAddress ParseCell(string cell)
    {
        var match = CellPattern.Match(cell.Trim());

        if (!match.Success)
        {
            throw new FormatException($"'{cell}' is not a cell address.");
        }

        var column = match.Groups[1].Value.ToUpperInvariant().Aggregate(0, (value, letter) => value * 26 + letter - 'A' + 1);
        return new CellAddress(column - 1, int.Parse(match.Groups[2].Value) - 1);
    }

    private static string CellToString(CellAddress cell)
    {
        var letters = new StringBuilder();

        for (var column = cell.Column + 1; column > 0; column = (column - 1) / 26)
        {
            letters.Insert(0, (char)('A' + (column - 1) % 26));
        }

        return letters.ToString() + (cell.Row + 1);
    }
}
