// ReSharper disable InconsistentNaming
using ExcelErrorCode = UiPath.Excel.Properties.UiPath_Excel;

namespace UiPath.Excel;

/// <summary>
/// Contains exceptions that can occur in Excel.
/// This is only a partial list. For a complete list, see
/// https://learn.microsoft.com/en-us/office/client-developer/excel/excelhresult
/// </summary>
/// <remarks>
/// The key/value comparison can either be used statically
/// when wrapping a certain method into a <see cref="ExcelException"/>,
/// or dynamically, when evaluating an exception raised in a given context
/// </remarks>
enum ExcelContext
{
    /// <summary>
    /// NOTE: This is a fallback value and should never be used to evaluate
    /// </summary>
    Generic,
    /// <summary>
    /// Each Context pairs an HRESULT with an error code name; 0x800A03EC is a generic Excel error,
    /// so the enclosing context decides its meaning.
    /// </summary>
    [Context(0x800A03EC, nameof(ExcelErrorCode.RangeDoesNotExistException))]
    Range, // this is used in GetCell
    /// <summary>
    /// Same HRESULT as Range, resolved to a different message because the context differs.
    /// </summary>
    [Context(0x800A03EC, nameof(ExcelErrorCode.RangeDoesNotExist))]
    RangeWithAddress,
    /// <summary>
    /// 0x8002000B is a COM name-not-found result, raised here when the table lookup fails.
    /// </summary>
    [Context(0x8002000B, nameof(ExcelErrorCode.TableDoesNotExist))]
    Table,
    [Context(0x800A03EC, nameof(ExcelErrorCode.PivotTableDoesNotExist))]
    PivotTable,
    [Context(0x800A03EC, nameof(ExcelErrorCode.CannotRemoveDuplicates))]
    RemoveDuplicates,
    [Context(0x800A03EC, nameof(ExcelErrorCode.CannotCreatePivotTableException))]
    CreatePivotTable,
    /// <summary>
    /// Two attributes map both HRESULTs to the same error, so either failure reports a missing
    /// add-in.
    /// </summary>
    [Context(0x8002000B, nameof(ExcelErrorCode.ExcelAddInNotInstalled))]
    [Context(0x800A03EC, nameof(ExcelErrorCode.ExcelAddInNotInstalled))]
    AddIn,
    /// <summary>
    /// Has no Context attribute, so no HRESULT is matched here.
    /// </summary>
    Sheet, // NOTE: this goes for both SheetDoesntExist and CouldNotCreateSheet for now, to account for culture differences
    [Context(0x800A03EC, nameof(ExcelErrorCode.CannotRemoveColumn))]
    RemoveColumn,
    [Context(0x800A03EC, nameof(ExcelErrorCode.CannotInsertColumn))]
    InsertColumn,
    /// <summary>
    /// One context can map distinct HRESULTs to distinct errors: missing parameter versus type
    /// mismatch.
    /// </summary>
    [Context(0x8002000F, nameof(ExcelErrorCode.RequiredParameterOmitted))]
    [Context(0x80020005, nameof(ExcelErrorCode.ExecuteMacro_TypeMismatch))]
    Macro,
    /// <summary>
    /// 0x800AC472 signals Excel is busy and maps to the busy error in several contexts.
    /// </summary>
    [Context(0x800AC472, nameof(ExcelErrorCode.ExcelBusy))]
    [Context(0x800A03EC, nameof(ExcelErrorCode.WorkbookApplication_Initialize_ErrorMessage))]
    WorkbookApplicationInitialize,
    [Context(0x800A03EC, nameof(ExcelErrorCode.InvalidRowException))]
    Row,
    [Context(0x800A03EC, nameof(ExcelErrorCode.Save_NothingToSave))]
    SaveAsPdf,
    /// <summary>
    /// Both HRESULTs map to ExcelBusy here, unlike other contexts where 0x800A03EC means something
    /// else.
    /// </summary>
    [Context(0x800AC472, nameof(ExcelErrorCode.ExcelBusy))]
    [Context(0x800A03EC, nameof(ExcelErrorCode.ExcelBusy))]
    DisplayAlerts,
    [Context(0x800A03EC, nameof(ExcelErrorCode.ExcelAutoFilter))]
    AutoFilter,
    [Context(0x800A03EC, nameof(ExcelErrorCode.GetText_TooLong))]
    GetText,
    [Context(0x800A03EC, nameof(ExcelErrorCode.BadDataFormattingOrBusyExcel))]
    [Context(0x800AC472, nameof(ExcelErrorCode.BadDataFormattingOrBusyExcel))]
    WriteRange,
    /// <summary>
    /// 0x8001010A and 0x80010001 are COM call-rejected results, both treated as Excel being busy.
    /// </summary>
    [Context(0x8001010A, nameof(ExcelErrorCode.ExcelBusy))]
    [Context(0x80010001, nameof(ExcelErrorCode.ExcelBusy))]
    RangeValue,
    [Context(0x800A03EC, nameof(ExcelErrorCode.ExcelFilePasswordNotProvided))]
    OpenWorkbook,
    [Context(0x800A03EC, nameof(ExcelErrorCode.DeleteRange_CannotDelete))]
    DeleteRange,
    /// <summary>
    /// Carries no Context attribute, so nothing is matched by HRESULT.
    /// </summary>
    Save, // NOTE: this is used with anything to do with autorecovery dirs.
    SaveAsCsv, // NOTE: this comes from the xl.SaveAs CSV extension
    [Context(0x800A03EC, nameof(ExcelErrorCode.PasteSpecialFailedException))]
    PasteSpecial,
    /// <summary>
    /// Same two-way split as Macro: 0x800A03EC means programmatic access is not trusted, 0x8002000F
    /// means a missing parameter.
    /// </summary>
    [Context(0x800A03EC, nameof(ExcelErrorCode.Exception_Programmatic_Access_Not_Trusted))]
    [Context(0x8002000F, nameof(ExcelErrorCode.Exception_Parameter_Not_Optional))]
    InvokeVBA
}
