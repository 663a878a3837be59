/*
 * Declares getting an Excel process from start options and process options.
 */
namespace UiPath.Excel;

internal interface IExcelProcessFactory
{
    IExcelProcess GetProcess(ExcelStartOptions excelStartOptions, ExcelProcessOptions excelProcessOptions);
}
