/*
 * Declares helper contracts: a check that only one Excel process is running, and a dialog service
 * that shows questions and errors with an optional window handle. It also names the two actions
 * for a running process and declares process and environment-variable access.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using UiPath.Excel.Helpers.ComApp;

namespace UiPath.Excel.Helpers;

internal interface IBeforeExcelExecutionAnalyzer
{
    bool EnsureOnlyOneProcessIsRunning();
}

public interface IDialogService
{
    bool ShowQuestion(string text, string title = null, nint? hWnd = null);
    void ShowError(string text, string title = null, nint? hWnd = null);
}

internal enum ExecutionExcelAnalyzerActions
{
    ForceClose,
    AbortExecution,
}

internal interface IProcessService
{
    void TryKill(int pid);
    void KillAllByName(string processName);
    IEnumerable<int> GetExcelProcessesIds();
}

internal interface IEnvironmentWrapper
{
    string GetEnvironmentVariable(string arg);
}
