/*
 * Declares exporting the workbook as PDF with an optional page span, as CSV from a range's
 * DataTable or from a sheet, and saving it as a chosen file type.
 */
using System.Data;

namespace UiPath.Excel.Contract;

public interface ISaveOperations
{
    void SaveAsPdf(string filePath, int? startPage, int? endPage, PdfSaveQuality saveQuality);
    void ExportRangeAsCsv(string filePath, DataTable dataTable, ExcelRangeInfo rangeInfo);
    void ExportSheetAsCsv(string filePath, string sheetName);
    void SaveAs(string filePath, ExcelSaveAsType fileType);
}
