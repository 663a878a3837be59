/*
 * Declares sheet-level facts such as row, column and table counts, emptiness and protection. It
 * also lists a sheet's addresses and appends a DataTable or a copied range to an existing range.
 */
using System.Collections.Generic;
using System.Data;

namespace UiPath.Excel.Contract;

public interface IWorksheetMetadataOperations
{
    public int TotalRows { get; }
    public int TotalColumns { get; }
    public bool IsSheetEmpty { get; }
    public bool IsSheetProtected { get; }
    public int TablesCount { get; }
    public string RangeWithValuesAddress { get; }

    IEnumerable<string> GetSheetAddresses(string worksheetName);

    void AppendDataTable(DataTable source, ExcelRangeInfo rangeToAppendTo, bool excludeHeaders);

    void AppendRange(RangeWrapper rangeToCopy, ExcelRangeInfo rangeToAppendTo, bool transpose, CopyPasteRangeOptions options,
        int startingColumnIndex);
}
