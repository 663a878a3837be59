/*
 * Provides the Excel activities with shared services: a pre-execution analyzer, one COM app
 * manager, a scope controller, process and workbook factories, runtime logging and default
 * workbook options. The analyzer and app manager are fixed at construction. The parameterless
 * constructor uses a new BeforeExcelExecutionAnalyzer and the ExcelSingleComAppManager.Instance
 * singleton. Disposing releases the app manager and passes ShouldCloseExcelOnDispose to decide
 * whether Excel is closed.
 */
using System;
using System.Collections.Concurrent;
using Newtonsoft.Json;
using UiPath.Activities.Contracts;
using UiPath.Api;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Contract;
using UiPath.Excel.Helpers;
using UiPath.Excel.Helpers.ComApp;
using UiPath.Excel.Helpers.ExcelAttach;
using UiPath.Robot.Activities.Api;
using IWorkflowRuntime = UiPath.Activities.Contracts.IWorkflowRuntime;

namespace UiPath.Excel.Activities;

internal sealed class ExcelActivitiesControllerContext :  IExcelActivitiesControllerContext, IDisposable
{
    private readonly IBeforeExcelExecutionAnalyzer _beforeExecutionAnalyzer;
    private readonly IExcelSingleComAppManager _excelComAppManager;
    public bool ShouldCloseExcelOnDispose { get; set; }

    public ExcelActivitiesControllerContext()
        : this(new BeforeExcelExecutionAnalyzer(), ExcelSingleComAppManager.Instance)
    {

    }

    /// <summary>
    /// Settable, so a caller can replace the default controller that GetScopeController hands out.
    /// </summary>
    public IExcelProcessScopeController ScopeController { get; set; } = new ExcelProcessScopeController();

    public ExcelActivitiesControllerContext(IBeforeExcelExecutionAnalyzer beforeExecutionAnalyzer,
        IExcelSingleComAppManager comAppManager)
    {
        _beforeExecutionAnalyzer = beforeExecutionAnalyzer;
        _excelComAppManager = comAppManager;
    }

    public void Dispose() => ResetAppManager();
    
    public IBeforeExcelExecutionAnalyzer GetBeforeExecutionAnalyzer() => _beforeExecutionAnalyzer;
    
    /// <summary>
    /// Each call creates a new factory over the same analyzer and app manager, with the other two
    /// constructor arguments passed as null.
    /// </summary>
    public IExcelProcessFactory GetGlobalExcelProcessFactory() => new ExcelProcessFactory(_beforeExecutionAnalyzer,
        null, _excelComAppManager, null);
    public ILoggingService GetRuntimeLogging(IWorkflowRuntime workflowRuntime,
        Guid workflowInstanceId) => new RuntimeLoggingService(workflowRuntime, workflowInstanceId);

    /// <summary>
    /// Without the SettingsV1 feature no project settings are read. Fixed defaults apply instead:
    /// Automation start and a 30-second wait, rather than the 20-second fallback used when settings
    /// are read.
    /// </summary>
    public WorkbookDefaultOptions GetWorkbookDefaultOptions(IExecutorRuntime executorRuntime)
    {
        if (executorRuntime.HasFeature("SettingsV1") is false)
        {
            return new WorkbookDefaultOptions
            {
                ExcelStartMethod = ExcelStartMethod.Automation,
                SecondsToWaitForExcel = 30,
            };
        }

        var context = new RuntimeApiSettingsReader(executorRuntime);

        return RuntimeProjectSettingsHelper.GetWorbookOptionsAtRuntime(context);
    }

    public IExtendedWorkbookFactory GetWorkbookFactory(IExcelProcess excelProcess, WorkbookArguments arguments) =>
        new ExtendedWorkbookFactory(arguments, excelProcess);
    public IExcelProcessScopeController GetScopeController() => ScopeController;

    public void ResetAppManager()
    {
        // The null-conditional call lets a context built with a null manager still be disposed
        // without error.
        _excelComAppManager?.Release(ShouldCloseExcelOnDispose);
    }
}
