/*
 * Declares a disposable Excel client wrapper. For a UI node it resolves a sheet range address,
 * reads data tables from a selection or a file path, and measures the selection area. It also
 * writes tables, and can append them.
 */
using System;
using System.Drawing;
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.UIAutomationNext.ExternalIntegrations.Services;

internal interface IExcelClientWrapper : IDisposable
{
    SheetRangeAddress GetRangeAddress(IUiNodeX node);

    ExcelDataTableInfo GetDataTableBySelection(IUiNodeX node, SheetRangeAddress rangeAddress, bool readTableData);

    ExcelDataTableInfo GetDataTableByFilePath(string filePath, SheetRangeAddress range);

    Rectangle GetSelectionArea(IUiNodeX node);

    bool Write(ExcelDataTableInfo toWrite, bool append = false);
}
