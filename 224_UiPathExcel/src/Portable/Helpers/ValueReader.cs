using ClosedXML.Excel;

namespace UiPath.Excel.Portable.Helpers
{
    /// <summary>
    /// Reads a cell of a workbook file: its value, or with preserveFormat the text that the cell's
    /// number format shows.
    /// </summary>
    internal static class ValueReader
    {
        public static object GetValue(IXLCell cell, bool preserveFormat) =>
            preserveFormat ? ReadDisplayText(cell) : cell.ToObject();

        public static string ReadDisplayText(IXLCell cell) => cell.GetFormattedString();
    }
}
