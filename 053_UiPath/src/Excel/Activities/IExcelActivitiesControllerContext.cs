/*
 * Supplies what an Excel activities controller depends on: the scope controller, the pre-execution
 * analyzer, the global process factory, runtime logging, default workbook options and workbook
 * factories. It also carries a flag for closing Excel on dispose and can reset the app manager.
 */
using System;
using System.Security.Cryptography;
using UiPath.Activities.Contracts;
using UiPath.Excel.Contract;
using UiPath.Excel.Helpers;
using UiPath.Robot.Activities.Api;
using IWorkflowRuntime = UiPath.Activities.Contracts.IWorkflowRuntime;

namespace UiPath.Excel.Activities
{
    internal interface IExcelActivitiesControllerContext : IDisposable
    {
        IExcelProcessScopeController ScopeController { get; set; }
        bool ShouldCloseExcelOnDispose { get; set; }
        IBeforeExcelExecutionAnalyzer GetBeforeExecutionAnalyzer();
        IExcelProcessFactory GetGlobalExcelProcessFactory();
        /// <summary>
        /// Takes the same workflow runtime and instance id that
        /// IExcelActivitiesController.Initialize receives.
        /// </summary>
        ILoggingService GetRuntimeLogging(IWorkflowRuntime workflowRuntime, Guid workflowInstanceId);
        WorkbookDefaultOptions GetWorkbookDefaultOptions(IExecutorRuntime executorRuntime);
        /// <summary>
        /// The parameter order here (process, then arguments) is the reverse of
        /// IExcelActivitiesController.CreateWorkbookFactory.
        /// </summary>
        IExtendedWorkbookFactory GetWorkbookFactory(IExcelProcess excelProcess, WorkbookArguments arguments);

        void ResetAppManager();
    }
}
