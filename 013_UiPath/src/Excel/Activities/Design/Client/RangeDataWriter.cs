/*
 * Writes DataTables into a workbook in one of two ways. The first goes directly through the
 * workbook wrapper; the second puts tab-separated text on the clipboard and pastes it.
 * WriteDataTable maps its mode to append or overwrite, and one mode appends only when the target
 * is not a single empty row. Static fields hold the list separator and the CSV delimiter derived
 * from it for the whole process. The CSVDelimiter property fills that cache lazily: it prefers the
 * workbook separator recorded by PasteDataTable and otherwise uses the current culture's
 * separator.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using UiPath.CSV;

namespace UiPath.Excel.Activities.Design.Client;

internal class RangeDataWriter : IRangeDataWriter
{
    protected readonly ExcelClientSettings _settings;
    private static string? _csvDelimiterStringFromExcel = null;
    private static DelimitatorOptions? _csvDelimiter = null;

    /// <summary>
    /// The value is computed once. After the first read, a separator recorded later does not change
    /// the cached delimiter.
    /// </summary>
    private static DelimitatorOptions CSVDelimiter => _csvDelimiter ??= _csvDelimiterStringFromExcel is not null
        ? GetDelimitatorSeparatorFromString(_csvDelimiterStringFromExcel) : RetrieveCSVDelimiterFromCultureInfo();

    public RangeDataWriter(ExcelClientSettings settings)
    {
        _settings = settings;
    }

    public void WriteDataTable(IWorkbookQuickHandle workbookHandle, DataTable dataTable, string sheetName, string? localAddress, WriteDataTableMode mode)
    {
        var sheet = workbookHandle.Sheet[sheetName];
        // A null address targets the whole sheet; otherwise the named range on that sheet is used.
        var range = (localAddress is null ? sheet as IReadWriteRangeRef : sheet.Range[localAddress])!;

        var workbook = range.AsInternal().Parent.GetWorkbook();
        var rangeInfo = range.GetExcelRangeInfo();

        bool append = false;
        bool writeHeaders = false;
        // Any mode not listed below overwrites without headers.
        switch (mode)
        {
            case WriteDataTableMode.AppendRange:
                append = true;
                break;
            case WriteDataTableMode.AppendRangeIfTargetNotEmpty:
                // This appends unless the target is one empty row, so a blank one-row target gets
                // a plain write at its address.
                append = !IsSingleEmptyRow(range);
                break;
            case WriteDataTableMode.WriteRangeAndHeaders:
                writeHeaders = true;
                break;
        }

        // Appending always leaves out headers. Overwriting first selects the target sheet and then
        // writes at the range address, with headers only in WriteRangeAndHeaders mode.
        if (append)
            workbook.WorksheetOperations.AppendDataTable(dataTable, rangeInfo, excludeHeaders: true);
        else
        {
            workbook.SetSheet(rangeInfo.WorksheetName);
            workbook.WriteRange(rangeInfo.Address, dataTable, writeHeaders);
        }
    }
    
    public void PasteDataTable(IWorkbookQuickHandle workbookHandle, DataTable dataTable, string sheetName, string localAddress, PasteDataTableMode mode, bool useHotkey)
    {
        var sheet = workbookHandle.Sheet[sheetName];
        var range = (localAddress is null ? sheet as IReadWriteRangeRef : sheet.Range[localAddress])!;

        var workbook = range.AsInternal().Parent.GetWorkbook();
        // The workbook's list separator is recorded only once per process; later workbooks do not
        // replace it.
        _csvDelimiterStringFromExcel ??= workbook.ListSeparator;

        // The data is written tab-separated and unquoted, which a paste splits into cells. Headers
        // are included only in WriteRangeAndHeaders mode.
        var dataTableString = CSVHelper.WriteToString(dataTable, DelimitatorOptions.Tab, mode == PasteDataTableMode.WriteRangeAndHeaders, shouldQuote: false);
        DataObject obj = new DataObject();
        obj.SetData(DataFormats.UnicodeText, dataTableString);
        // copy: true keeps the data on the clipboard after this process exits. This replaces
        // whatever the clipboard held before.
        System.Windows.Clipboard.SetDataObject(obj, copy: true);
        using RangeWrapper rangeWrapper = workbook.CreateRange(sheetName, localAddress);
        // The paste is either a keyboard paste or the workbook's paste call with values-only
        // options.
        if (useHotkey)
            workbook.KeyboardPaste(rangeWrapper);
        else
            workbook.PasteFromCliboard(rangeWrapper, UiPath.Excel.CopyPasteRangeOptions.Values, rawPaste: false);
    }

    private static bool IsSingleEmptyRow(IReadWriteRangeRef rangeRef)
    {
        const int columnChunk = 10; // optimization for wide tables
        bool result = false;
        var parsed = ExcelAddressParser.ParseRangeA1Address(rangeRef.Address);
        // Only a range whose first and last rows match qualifies, and an unparsable address
        // returns false. The raw table must then have exactly one row, and only its first ten
        // cells are tested for empty text. For example, a value only in the eleventh column still
        // counts as empty.
        if (parsed is not null && parsed.FirstAddress.RowNumber == parsed.LastAddress.RowNumber)
        {
            var table = rangeRef.ToRawDataTable();
            if (table.Rows.Count == 1)
            {
                result = true;
                for (int i = 0; i < Math.Min(table.Rows[0].ItemArray.Length, columnChunk); i++)
                {
                    result &= string.IsNullOrEmpty(table.Rows[0].ItemArray[i]?.ToString());
                }
            }
        }
        return result;
    }

    private static DelimitatorOptions RetrieveCSVDelimiterFromCultureInfo()
    {
        // Falls back to comma when the culture's separator cannot be read or mapped.
        DelimitatorOptions delimitatorSeparator = DelimitatorOptions.Comma;

        try
        {
            delimitatorSeparator = GetDelimitatorSeparatorFromString(CultureInfo.CurrentCulture.TextInfo.ListSeparator);
        }
        catch (Exception ex)
        {
            Trace.WriteLine("Could not retrieve CSV delimiter from culture, error: " + ex.ToString());
        }

        return delimitatorSeparator;
    }

    private static DelimitatorOptions GetDelimitatorSeparatorFromString(string separator)
    {
        var delimitatorSeparator = DelimitatorOptions.Comma;

        try
        {
            // Only the first character is used. An empty string throws here, and the catch keeps
            // Comma.
            var sysSeparator = separator[0];
            
            // Each enum member's underlying value is read as a character and compared with the
            // separator; the first match wins.
            delimitatorSeparator = Enum.GetValues(typeof(DelimitatorOptions)).Cast<DelimitatorOptions>().ToArray()
                .FirstOrDefault(w => (char)w == sysSeparator);
            
            // No match gives the enum's default value, which becomes Comma.
            if (delimitatorSeparator == default)
            {
                delimitatorSeparator = DelimitatorOptions.Comma;
            }
        }
        catch (Exception ex)
        {
            Trace.WriteLine("Could not convert string to CSV separator options, error: " + ex.ToString());
        }

        return delimitatorSeparator;
    }
}
