/*
 * Declares design-time access to Excel in three parts. The factory opens a workbook, or attaches
 * to any workbook or to a process id with an optional window handle. It also builds autocomplete
 * wrappers that only attach, or that attach or else create a hidden or a new instance. Each
 * wrapper is disposable and offers window control, an add-in lookup with an optional wait, and its
 * workbook handle and process id. The internal view exposes the Interop workbook and the COM app,
 * and converts to a workbook application.
 */
using System;
using ClosedXML.Excel;
using System.Windows;
using Microsoft.Office.Interop.Excel;
using Application = Microsoft.Office.Interop.Excel.Application;
using UiPath.Excel.Helpers.ComApp;
using DataTable = System.Data.DataTable;
using UiPath.Excel.Helpers;

namespace UiPath.Excel;

internal interface IDesignTimeExcelWrapperInternal
{
    Microsoft.Office.Interop.Excel.Workbook Workbook { get; }
    ExcelComAppWrapper ComApp { get; }
    ExtendedWorkbookApplication ToWorkbookApp();
}

internal interface IDesignTimeExcelWrapperFactory
{
    IDesignTimeExcelWrapper OpenWorkbook(WorkbookArguments workbookArguments, ExcelStartOptions options);
    IDesignTimeExcelWrapper AttachToAnyWorkbook();

    IDesignTimeExcelWrapper AutoCompleteAttachOnly(WorkbookArguments workbookArguments, ExcelStartOptions options);
    IDesignTimeExcelWrapper AutoCompleteAttachOrCreateHidden(WorkbookArguments workbookArguments, ExcelStartOptions options);
    IDesignTimeExcelWrapper AutoCompleteAttachOrCreateHidden(WorkbookArguments workbookArguments, ExcelStartOptions options, ISignalExcelProcessEvents processEvents);

    IDesignTimeExcelWrapper AutoCompleteAttachOrCreateNew(WorkbookArguments workbookArguments, ExcelStartOptions options);
    IDesignTimeExcelWrapper AttachToProcess(int pid, int? windowHwnd, string callerAppName = null);

    bool IsExcelFileOpened(string excelFile);
}

internal interface IDesignTimeExcelWrapper : IDisposable
{
    void ActivateWindow();
    string FullName { get; }
    void MinimizeWindow();
    object GetAddInObject(string addInName, int? maxWaitTimeMilliseconds = null);

    void CloseIfNotVisible();
    void QuitIfINewInstance();
    bool IsWindowMinimized();
    int WorkbookHwnd { get; }
    int Pid { get; }
    bool IntersectsMainWindow(Rect mainWindowRect);
}
