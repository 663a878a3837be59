/*
 * Declares a disposable Excel process with an optional id and its visibility, a liveness check,
 * quitting, and a COM wrapper lookup for a file path.
 */
using Microsoft.Win32;
using System;
using UiPath.Excel.Helpers.ComApp;

namespace UiPath.Excel;

public interface IExcelProcess : IDisposable
{
    public int? ProcessId { get; }
    public bool Visible { get; }

    public ExcelComAppWrapper GetComWrapperForFilePath(string filePath, out bool wasAlreadyRunning);
    public bool IsAlive();
    public bool Quit();
}
