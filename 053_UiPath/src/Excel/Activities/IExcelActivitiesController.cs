/*
 * Controller for Excel activities. It is given the executor runtime, the workflow runtime and a
 * workflow instance id, and then hands out the workbook factory, the pre-execution analyzer, the
 * global Excel process, the active process scope, its scope controller and the default workbook
 * options. It is IDisposable, so whoever owns it must dispose it.
 */
using System;
using System.Activities;
using System.Security.Cryptography;
using UiPath.Activities.Contracts;
using UiPath.Excel.Contract;
using UiPath.Excel.Helpers;
using UiPath.Robot.Activities.Api;
using IWorkflowRuntime = UiPath.Activities.Contracts.IWorkflowRuntime;

namespace UiPath.Excel.Activities
{
    internal interface IExcelActivitiesController : IDisposable
    {
        bool IsInitialized { get; }
        /// <summary>
        /// A settable flag, so callers can change it at runtime as well as read it.
        /// </summary>
        bool ShouldReleaseInstance { get; set; }

        /// <summary>
        /// Builds a factory from the workbook arguments and a specific Excel process.
        /// </summary>
        IExtendedWorkbookFactory CreateWorkbookFactory(WorkbookArguments arguments, IExcelProcess excelProcess);
        IBeforeExcelExecutionAnalyzer GetBeforeExecutionAnalyzer();
        IExcelProcess GetGlobalProcess();
        ExcelProcessScope GetActiveProcessScope();
        IExcelProcessScopeController GetScopeController();
        WorkbookDefaultOptions GetWorkbookOptions();

        void Initialize(IExecutorRuntime executorRuntime, IWorkflowRuntime workflowRuntime, Guid workflowInstanceId);
    }
}
