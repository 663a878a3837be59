/*
 * Declares finding running Excel instances and closing one workbook without saving. It also holds
 * an add-in status enum and the escaped line-break tokens vbLf and vbCr as constants.
 */
using System.Collections.Generic;
using System.Data.SqlTypes;
using UiPath.Excel.Helpers.ComApp;

namespace UiPath.Excel.Helpers;

internal interface IExcelInstanceFinder
{
    IEnumerable<ExcelInstanceDetails> GetRunningInstances();
    void CloseWorkbookWithoutSaving(ExcelInstanceDetails excelInstance, WorkbookDetails workbookDetails);
}

internal enum UiPathAddInStatus
{
    Unknown,
    NotInstalled,
    InstalledButDeactivated,
    InstalledAndOk,
}

internal static class VbConstants
{
    public const string NewLineEscaped = "vbLf";
    public const string CarriageReturnEscaped = "vbCr";
}
