/*
 * Holds one Excel instance's application object, process ID, add-in status and workbook details;
 * the workbook list always starts empty.
 */
using System;
using System.Collections.Generic;
using UiPath.Excel.Helpers.ComApp;
using Application = Microsoft.Office.Interop.Excel.Application;

namespace UiPath.Excel.Helpers;

internal class ExcelInstanceDetails
{
    /// <summary>
    /// The process ID is taken as given, so ExcelApp may be null, as it is for instances built from
    /// process IDs alone.
    /// </summary>
    public ExcelInstanceDetails(Application app, int pid)
    {
        ExcelApp = app;
        Workbooks = new List<WorkbookDetails>();
        Pid = pid;
    }
        
    public ExcelInstanceDetails(Application app)
    {
        ExcelApp = app;
        Workbooks = new List<WorkbookDetails>();
        Pid = GetProcessId(app);
    }
        
    /// <summary>
    /// Reads the ID of the process that owns the application's main window handle. A null
    /// application, or any failure while reading it, yields null.
    /// </summary>
    private static int? GetProcessId(Application application)
    {
        try
        {
            if (application != null)
            {
                NativeMethods.GetWindowThreadProcessId(application.Hwnd, out var val);
                return val;
            }
        }
        catch (Exception)
        {
            return null;
        }
        return null;
    }

    internal Application ExcelApp { get; }
    internal List<WorkbookDetails> Workbooks { get; }
    internal UiPathAddInStatus UiPathAddInStatus { get; set; }
    internal int? Pid { get; }
    
    internal ExcelComAppWrapper ToExcelComAppWrapper() =>
        new NoDisposeExcelComAppWrapper(ExcelApp);
}
