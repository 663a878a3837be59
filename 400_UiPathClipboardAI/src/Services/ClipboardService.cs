using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.ClipboardAI.Services;

/// <summary>
/// The system clipboard (called on the UI thread). Cells copied from Excel are on it in two formats: the link
/// ("Excel", the workbook path with the sheet after the bracketed file name, the R1C1 range) and the cells as CSV.
/// </summary>
internal class ClipboardService : IClipboardService
{
    private const string LinkFormat = "Link";

    public bool TryGetExcelData(out ExcelLinkAddress excelLinkAddress, out CsvData excelData)
    {
        excelLinkAddress = null;
        excelData = null;
        try
        {
            if (!Clipboard.ContainsData(LinkFormat) || !Clipboard.ContainsData(DataFormats.CommaSeparatedValue))
            {
                return false;
            }

            var link = ParseExcelLink(ReadText(Clipboard.GetData(LinkFormat)));
            var csv = ReadText(Clipboard.GetData(DataFormats.CommaSeparatedValue));
            if (link == null || csv == null)
            {
                return false;
            }

            excelLinkAddress = link;
            excelData = CsvData.ReadFromString(csv);
            return true;
        }
        catch (ExternalException)
        {
            // Another program holds the clipboard open.
            return false;
        }
    }

    public void SetData(ClipboardData data) => Clipboard.SetText(data?.Text ?? string.Empty);

    /// <summary>
    /// Reads "Excel\0C:\Dir\[Book1.xlsx]Sheet1\0R1C1:R3C2": null for a link of another program or of another form.
    /// </summary>
    internal static ExcelLinkAddress ParseExcelLink(string link)
    {
        var parts = link?.Split('\0');
        if (parts == null || parts.Length < 3 || !parts[0].StartsWith("Excel", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        var path = parts[1];
        var open = path.LastIndexOf('[');
        var close = path.LastIndexOf(']');
        if (open < 0 || close < open)
        {
            return null;
        }

        var workbookPath = path.Substring(0, open) + path.Substring(open + 1, close - open - 1);
        return new ExcelLinkAddress(workbookPath, path.Substring(close + 1), parts[2]);
    }

    private static string ReadText(object data) => data switch
    {
        string text => text,
        MemoryStream stream => Encoding.Default.GetString(stream.ToArray()).TrimEnd('\0'),
        _ => null
    };
}
