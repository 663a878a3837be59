/*
 * Reads a range of a worksheet into a DataTable and gives access to the workbook behind it.
 */
using System.Collections.Generic;
using System.Data;


namespace UiPath.Excel
{
    public interface IQuickHandleParent
    {
        /// <summary>
        /// The simpler overload: it takes one raw-values flag instead of formatting options.
        /// </summary>
        DataTable ReadRangeToDataTable(string range, string worksheet, IEnumerable<string> headers, bool useRawValues);

        /// <summary>
        /// A null readFormattingOptions is allowed; addHeaders and visibleOnly control whether
        /// headers are added and whether only visible cells are read.
        /// </summary>
        DataTable ReadRangeToDataTable(string range, string worksheet, IEnumerable<string> headers, ReadFormattingOptions? readFormattingOptions, bool addHeaders, bool visibleOnly);

        IExtendedWorkbook GetWorkbook();
    }
}
