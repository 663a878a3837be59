using System.Text.RegularExpressions;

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

    /// <summary>
    /// Reads "Sheet1!A1:C4" (a sheet name with spaces in single quotes, a single cell allowed); for other text it
    /// answers false and leaves the address as it was.
    /// </summary>
    public static bool TryParse(string text, ref SheetRangeAddress address)
    {
        var separator = text?.LastIndexOf('!') ?? -1;
        if (separator <= 0)
        {
            return false;
        }

        var sheetName = text.Substring(0, separator).Trim().Trim('\'');
        var range = text.Substring(separator + 1).Trim();
        if (sheetName.Length == 0 || !Regex.IsMatch(range, @"^\$?[A-Za-z]{1,3}\$?[0-9]+(:\$?[A-Za-z]{1,3}\$?[0-9]+)?$"))
        {
            return false;
        }

        address = new SheetRangeAddress(sheetName, range);
        return true;
    }
}
