/*
 * Contract for worksheet row and column totals and a sheet's addresses. It also covers appending a
 * DataTable or a copied range at a destination, with header, transpose and paste options.
 */
using System.Collections.Generic;
using System.Data;

namespace UiPath.Excel
{
    public interface IWorksheetMetadataOperations
    {
        int TotalRows { get; }
        int TotalColumns { get; }
        IEnumerable<string> GetSheetAddresses(string worksheetName);
        void AppendDataTable(DataTable source, ExcelRangeInfo destination, bool excludeHeaders);
        void AppendRange(RangeWrapper sourceRangeWrapper, ExcelRangeInfo destination, bool transpose, CopyPasteRangeOptions options);
    }
}
