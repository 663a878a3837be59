/*
 * Contract for saving the workbook as PDF over an optional page span, exporting data or a whole
 * sheet to CSV, and saving under another file type.
 */
using System.Data;

namespace UiPath.Excel.Extensions
{
    public interface ISaveOperations
    {
        void SaveAsPdf(string filePath, int? startPage, int? endPage, PdfSaveQuality saveQuality);
        void ExportRangeAsCsv(string filePath, DataTable dataTable, ExcelRangeInfo rangeInfo);
        void ExportSheetAsCsv(string filePath, string sheetName);
        void SaveAs(string filePath, ExcelSaveAsType fileType);
    }
}
