/*
 * Checks, before an Excel automation runs, whether more than one Excel process is running, and if
 * so lets the user choose between closing them all and aborting. Running instances come from the
 * instance finder. When it reports at most one, plain process IDs from the process service are
 * used instead, with no application object attached. A Yes/No question built from those instances
 * decides the outcome: Yes kills every listed process, and No releases any held COM application
 * objects and returns false so execution stops.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using UiPath.Excel.Properties;

namespace UiPath.Excel.Helpers;

internal class BeforeExcelExecutionAnalyzer : IBeforeExcelExecutionAnalyzer
{
    private readonly IExcelInstanceFinder _findService;
    private readonly IDialogService _dialogService;
    private readonly IProcessService _processService;
    
    /// <summary>
    /// Wires up the concrete finder, dialog and process services; the other constructor throws if
    /// any of them is null.
    /// </summary>
    public BeforeExcelExecutionAnalyzer() : this(new ExcelInstanceFinder(), new DialogService(), new ProcessServiceImplementation())
    {
    }
    
    public BeforeExcelExecutionAnalyzer(IExcelInstanceFinder findService, IDialogService dialogService, IProcessService processService)
    {
        _processService = processService ?? throw new ArgumentNullException(nameof(processService));
        _findService = findService ?? throw new ArgumentNullException(nameof(findService));
        _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
    }

    public bool EnsureOnlyOneProcessIsRunning()
    {
        var allInstances = _findService.GetRunningInstances().ToList();
        // With zero or one instance found, their COM references are released and the count is
        // taken from process IDs instead, so processes the finder did not report are still
        // counted.
        if (allInstances.Count <= 1)
        {
            ReleaseAllComObjects(allInstances);
            allInstances = (_processService.GetExcelProcessesIds() ?? new List<int>())
                .Select(pid => new ExcelInstanceDetails(null, pid))
                .ToList();
        }
        if (allInstances.Count > 1)
        {
            var message = GetMessage(allInstances);
            var action = _dialogService.ShowQuestion(message)
                ? (int) ExecutionExcelAnalyzerActions.ForceClose
                : (int) ExecutionExcelAnalyzerActions.AbortExecution;

            switch (action)
            {
                case (int) ExecutionExcelAnalyzerActions.ForceClose:
                    ProcessInstances(allInstances);
                    return true;
                case (int) ExecutionExcelAnalyzerActions.AbortExecution:
                    ReleaseAllComObjects(allInstances);
                    return false;
            }
        }

        // Reached only when at most one process is present; any instances from the finder have
        // already been released.
        return true;
    }

    private static string GetMessage(List<ExcelInstanceDetails> instances)
    {
        var newLine = Environment.NewLine;
        string toReturn = UiPath_Excel.ExcelToManyInstances + newLine + newLine;
        // Instances built from a bare process ID have no application and an empty workbook list,
        // so they show no hidden marker and no file names.
        var messages = instances.Select(t => $"{UiPath_Excel.ExcelInstance}{t.Pid} {(t.ExcelApp?.Visible == false ? UiPath_Excel.ExcelHidden : string.Empty)}, {UiPath_Excel.ExcelOpenFile} {string.Join(",", t.Workbooks.Select(w => w.Name))}");
            
        toReturn += string.Join(newLine, messages) + newLine + newLine;
        toReturn += UiPath_Excel.ExcelActionsForceClose + newLine;
        return toReturn + UiPath_Excel.ExcelActionsManualClose + newLine;
    }

    private void ProcessInstances(List<ExcelInstanceDetails> instances)
    {
        foreach (var instance in instances)
        {
            KillInstance(instance);
        }
    }

    /// <summary>
    /// The COM application is released before the process is killed. An instance without a Pid is
    /// skipped, and any exception is swallowed so the remaining instances are still processed.
    /// </summary>
    private void KillInstance(ExcelInstanceDetails instance)
    {
        try
        {
            if (instance.Pid != null)
            {
                if (instance.ExcelApp != null && Marshal.IsComObject(instance.ExcelApp))
                    Marshal.FinalReleaseComObject(instance.ExcelApp);

                TryKillProcess(instance.Pid.Value);
            }
        }
        // ReSharper disable once EmptyGeneralCatchClause
        catch (Exception)
        {
            // If for some reason the termination of the process fails, at least we tried, and nothing will be done anyway.
        }
    }

    private static void ReleaseAllComObjects(List<ExcelInstanceDetails> instances)
    {
        foreach (var instance in instances)
        {
            if (instance.ExcelApp != null && Marshal.IsComObject(instance.ExcelApp))
                Marshal.FinalReleaseComObject(instance.ExcelApp);
        }
    }

    private void TryKillProcess(int pid) =>
        _processService.TryKill(pid);
}
