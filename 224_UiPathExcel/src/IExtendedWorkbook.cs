/*
 * Extends the base Workbook contract with grouped operation objects, window and process handles,
 * locale separators, and many sheet, range and format actions. Metadata, columns, rows, pivot
 * tables, filters, auto-fit, charts, sorting, saving, clearing and range queries each sit behind
 * their own property, so callers reach them through the workbook.
 */
using ClosedXML.Excel;
using DocumentFormat.OpenXml.Drawing;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Data;
using UiPath.Excel.Contract;
using UiPath.Excel.Encryption;
using UiPath.Excel.Helpers;
using UiPath.Excel.Helpers.ComApp;
using Application = Microsoft.Office.Interop.Excel.Application;
using DataTable = System.Data.DataTable;

namespace UiPath.Excel;

public interface IExtendedWorkbook : UiPath.Excel.Workbook
{
    string CurrentWorksheetName { get; }
    int WorkbookHwnd { get; }
    int Pid { get; }
    IWorkbookMetadataOperations MetadataOperations { get; }
    IFindReplaceOperations FindReplaceOperations { get; }
    IWorksheetMetadataOperations WorksheetOperations { get; }
    IWorbookColumnOperations ColumnOperations { get; }
    IRowOperations RowOperations { get; }
    IPivotTableOperations PivotTableOperations { get; }
    IFilterOperations FilterOperations { get; }
    IAutoFitOperations AutoFitOperations { get; }
    IChartOperations ChartOperations { get; }
    public string DecimalSeparator { get; }
    ISortOperations SortOperations { get; }
    ISaveOperations SaveOperations { get; }
    IClearOperations ClearOperations { get; }
    IRangeOperations RangeOperations { get; }
    public string ThousandsSeparator { get; }
    public string ListSeparator { get; }

    string GetSelectedCell();
    string GetSelectedSheet();

    void ForceClose();

    void SetAutoSaveEnabledState(bool enabled);

    string FullName { get; }

    /// <summary>
    /// A range can be built from a sheet and an address, or through a builder that starts from
    /// ExcelRangeInfo.
    /// </summary>
    RangeWrapper CreateRange(string srcSheet, string srcRange);

    RangeWrapperBuilder CreateRangeBuilder(ExcelRangeInfo source);

    void CopyRange(RangeWrapper range);

    void PasteFromCliboard(RangeWrapper range, CopyPasteRangeOptions options, bool rawPaste);
    void CopyPasteRange(RangeWrapper range, string destSheet, string destRange, bool transpose, CopyPasteRangeOptions options);

    IEnumerable<string> GetRangeHeaders(RangeWrapper range);

    void TextToColumns(string sheet, string sourceRange, string destinationRange, ITextToColumnsSeparator separator);

    /// <summary>
    /// All three placement parameters are optional, and position defaults to -1 rather than 0.
    /// </summary>
    void InsertSheet(string sheetName, string insertBefore = null, string insertAfter = null, int position = -1);

    void CopySheet(string sourceSheetName, string destinationSheetName, string insertBefore = null, string insertAfter = null, int position = -1);

    /// <summary>
    /// Two overloads read one row as strings, with or without a range address; extendUsedRange
    /// defaults to true in both.
    /// </summary>
    IEnumerable<string> ReadRangeRow(string sheetName, string address, int rowIndex, bool extendUsedRange = true);

    IEnumerable<string> ReadRangeRow(string sheetName, int rowIndex, bool extendUsedRange = true);

    void RenameSheet(string oldName, string newName);

    void DeleteSheet(string sheetName);

    void ProtectSheet(string sheetName, string password, ProtectSheetAdditionalPermissions additionalPermissions);

    void UnprotectSheet(string sheetName, string password);

    void AutoFillDown(string startRange);

    void AutoFillDownTable(string tableName);

    /// <summary>
    /// The default timeout is 24 * 60 * 60 * 1000 = 86,400,000 milliseconds, which is one day; the
    /// parameter is a long, so longer waits fit as well.
    /// </summary>
    void ExecuteInReadyState(System.Action actionToExecuteWhenReady, long timeoutMilliseconds = 24 * 60 * 60 * 1000);

    void SetFormat(string sheetName, string rangeAddress, string format, bool useLocal);

    /// <summary>
    /// SetFormatAndStyle adds alignment and font options to SetFormat's arguments, and the two
    /// getters below read those same option types back.
    /// </summary>
    void SetFormatAndStyle(string sheetName, string rangeAddress, string format, bool useLocal, AlignmentOptions alignmentOptions, FontOptions fontOptions);

    AlignmentOptions GetRangeAlignmentOptions(string sheetName, string rangeAddress);

    FontOptions GetRangeFontOptions(string sheetName, string rangeAddress);
    object ExecuteMacro(string macroName, IList<object> arguments);

    bool TryForceUiRefresh();

    void RefreshDataConnections();

    void MaximizeWindow();
    void MinimizeWindow();

    void KeyboardPaste(RangeWrapper range);
}
