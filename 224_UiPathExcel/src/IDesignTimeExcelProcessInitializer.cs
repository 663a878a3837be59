/*
 * Declares three ways to get a design-time wrapper from workbook arguments and start options, for
 * autocomplete or for indicating in Excel, plus a check of whether a file is open.
 */
using UiPath.Excel.Helpers;
using UiPath.Excel.Helpers.ComApp;

namespace UiPath.Excel;

internal interface IDesignTimeExcelProcessInitializer
{
    IDesignTimeExcelWrapper OpenOrAttachExcelForAutoCompleteOptions(WorkbookArguments workbookArguments, ExcelStartOptions options);
    IDesignTimeExcelWrapper OpenOrAttachExcelForIndicateInExcel(WorkbookArguments workbookArguments, ExcelStartOptions options);
    IDesignTimeExcelWrapper AutoCompleteAttachOnly(WorkbookArguments workbookArguments, ExcelStartOptions options);
    bool IsExcelFileOpened(string excelFile);
}
