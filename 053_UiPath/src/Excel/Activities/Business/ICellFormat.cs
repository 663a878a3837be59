/*
 * A cell format that has a type, an Excel format string and a locale flag.
 */
namespace UiPath.Excel.Activities.Business
{
    public interface ICellFormat
    {
        CellFormat FormatType { get; }

        /// <summary>
        /// The string is built from the given parameters, so one format can yield different
        /// strings.
        /// </summary>
        string ToExcelString(ExcelFormatParameters parameters);

        bool UseLocal { get; }
    }
}
