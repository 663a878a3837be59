/*
 * Reader that widens a single selected cell to a data structure before reading. A cell that holds
 * a value is read as it is. Otherwise, on a non-empty sheet, it takes the sheet's only table or,
 * when there are no tables, the range with values if that range spans exactly two columns. Every
 * other case throws an ExcelException. The chosen range is then read by the generic base reader.
 */
using System;
using System.Data;
using UiPath.Excel.Activities.Design.Properties;

namespace UiPath.Excel.Activities.Design.Client;

internal class SmartSelectDataReader : GenericDataReader
{
    public SmartSelectDataReader(ExcelClientSettings settings) : base(settings){}

    public override DataTable ReadRangeData(IWorkbookQuickHandle workbookHandle, IReadRangeRef range, out string? writeAddress, out bool headerFound)
    {
        var r = SmartSelectRangeFromSingleCellAddress(workbookHandle, range);
        return base.ReadRangeData(workbookHandle, r, out writeAddress, out headerFound);
    }

    internal static IReadRangeRef SmartSelectRangeFromSingleCellAddress(IWorkbookQuickHandle workbookHandle, IReadRangeRef range)
    {
        var workbook = range.AsInternal().Parent.GetWorkbook();
        // The cell's sheet is set first because the count, emptiness and table checks below do not
        // take a sheet name.
        workbook.SetSheet(range.Worksheet, false);

        // A non-empty cell comes back unchanged, so it is read as a single cell.
        if (workbook.RangeOperations.CountValuesInRange(range.Address) != 0)
            return range;

        if (workbook.WorksheetOperations.IsSheetEmpty)
            throw new ExcelException(UiPath_Excel_Activities_Design.ClipboardAI_SmartCopy_SheetIsEmptyError);
            

        if (workbook.WorksheetOperations.TablesCount == 1)
        {
            // check if the range is the 1 table on the whole sheet
            var rangeWithValues = workbook.WorksheetOperations.RangeWithValuesAddress;
            // The table is used only if the range with values is itself that table, so data
            // outside the table leads to the exception.
            if(rangeWithValues != null && workbook.RangeOperations.IsRangeTable(range.Worksheet, 
                   rangeWithValues, out var tableName))
                return workbookHandle.Table[tableName];
            else
                throw new ExcelException(UiPath_Excel_Activities_Design.ClipboardAI_SmartCopy_NotUniqueDataStructureError);
        }
        else if (workbook.WorksheetOperations.TablesCount == 0)
        {
            // check if the range is a 2-column range
            var rangeWithValues = workbook.WorksheetOperations.RangeWithValuesAddress;
            var parsedAddress = ExcelAddressParser.ParseRangeA1Address(rangeWithValues);

            // The range needs exactly two columns and must not be a full-column address; for
            // example A1:B20 passes and A1:C20 throws.
            if (rangeWithValues != null && parsedAddress?.GetNumberOfColumns() == 2 && !parsedAddress?.IsFullColumnsAddress() == true)
                return workbookHandle.Sheet[range.Worksheet].Range[rangeWithValues];
            else
                throw new ExcelException(UiPath_Excel_Activities_Design.ClipboardAI_SmartCopy_NotUniqueDataStructureError);
        }
        else // select greater than 1
            throw new ExcelException(UiPath_Excel_Activities_Design.ClipboardAI_SmartCopy_NotUniqueDataStructureError);
    }
}
