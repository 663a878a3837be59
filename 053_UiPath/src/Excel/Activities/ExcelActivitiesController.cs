using System;
using System.Threading.Tasks;
using UiPath.Activities.Contracts;
using UiPath.Excel.Contract;
using UiPath.Excel.Helpers;
using UiPath.Robot.Activities.Api;
using IWorkflowRuntime = UiPath.Activities.Contracts.IWorkflowRuntime;

namespace UiPath.Excel.Activities
{
    internal sealed class ExcelActivitiesController : IExcelActivitiesController
    {
        /// <summary>
        /// Lazy keeps the construction of the shared controller to a single run even when several
        /// threads ask for it at once.
        /// </summary>
        private static readonly Lazy<ExcelActivitiesController> _singleton =
            new Lazy<ExcelActivitiesController>(() => new ExcelActivitiesController(new ExcelActivitiesControllerContext()));

        public static IExcelActivitiesController Instance { get; } = _singleton.Value;

        private readonly object _sync = new object();
        private readonly IExcelActivitiesControllerContext _context;

        private IExcelProcess _excelProcess;
        private bool _isDisposed = false;
        private WorkbookDefaultOptions _options;
        private ILoggingService _runtimeLogging;
        private IDisposable _scopeToken;

        public bool ShouldReleaseInstance { get; set; } = true;

        public ExcelActivitiesController(IExcelActivitiesControllerContext context)
        {
            _context = context;
        }

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// This field value, if different to the default options value, will override that value
        /// once it is assigned.
        /// </summary>
        public WorkbookDefaultOptions WorkbookOptionsOverride { get; set; }

        public void Initialize(IExecutorRuntime executorRuntime, IWorkflowRuntime workflowRuntime, Guid workflowInstanceId)
        {
            // This is set before anything else, so IsInitialized stays true even if a later step
            // throws.
            IsInitialized = true;
            _runtimeLogging = _context.GetRuntimeLogging(workflowRuntime, workflowInstanceId);
            _options = _context.GetWorkbookDefaultOptions(executorRuntime);

            // The callback is registered only on runtimes that report this feature. On other
            // runtimes Dispose is not called when execution completes.
            if (workflowRuntime.HasFeature("ExecutorCompletedCallbacks"))
            {
                RegisterExecutorCallback(workflowRuntime);
            }

            // Keep track of the scope (even when it's getting initialized) for
            // proper process management.
            _scopeToken = _context.ScopeController.PushScope(new ExcelProcessScope(() => GetGlobalProcess(), ProcessScopeKind.Global));
        }

        public IExtendedWorkbookFactory CreateWorkbookFactory(WorkbookArguments arguments, IExcelProcess excelProcess)
        {
            arguments.LoggingService = _runtimeLogging;

            // Workbook visibility always follows process visibility unless explicitly set
            arguments.Visible ??= excelProcess.Visible;

            return _context.GetWorkbookFactory(excelProcess, arguments);
        }

        public void Dispose()
        {
            if (_isDisposed) return;
            // The flag is set before the release work runs, so repeat calls, such as the executor
            // callback plus an explicit dispose, do nothing.
            _isDisposed = true;

            // The scope is popped even when ShouldReleaseInstance is false. In that case the
            // process and the context are left untouched.
            _scopeToken?.Dispose();

            var shouldClose = true;
            if (!ShouldReleaseInstance)
                return;

            if (_excelProcess != null)
                shouldClose = _excelProcess.Quit();

            _context.ShouldCloseExcelOnDispose = shouldClose;

            _context.Dispose();
        }

        public ExcelProcessScope GetActiveProcessScope() =>
            GetScopeController().GetActiveProcessScope();

        public IBeforeExcelExecutionAnalyzer GetBeforeExecutionAnalyzer()
        {
            return _context.GetBeforeExecutionAnalyzer();
        }

        /// <summary>
        /// This method returns an existing or creates a new Excel process to be used globally.
        /// 
        /// The method by which the process is acquired is by the Excel process factory re-using
        /// existing compatible Excel process instances or creating a new Excel process instance.
        /// </summary>
        public IExcelProcess GetGlobalProcess()
        {
            lock (_sync)
            {
                // A process that died outside our control is dropped here, so a new one is
                // acquired instead of returning a dead handle.
                EnsureProcessHealth();

                // Take the Excel process if defined (e.g. represents ExcelApplicationScope);
                // otherwise, acquire a new process (e.g ExcelProcessScope where Kind=Existing).
                _excelProcess ??= CreateExcelProcess();

                return _excelProcess;
            }
        }

        public IExcelProcessScopeController GetScopeController()
        {
            return _context.ScopeController;
        }

        /// <summary>
        /// A non-null override always wins over the options read during Initialize.
        /// </summary>
        public WorkbookDefaultOptions GetWorkbookOptions() =>
            WorkbookOptionsOverride ?? _options;

        /// <summary>
        /// This method attempts to acquire a process based on the credentials defined in
        /// the default workbook options, which potentially be unset and produce a null value.
        /// </summary>
        /// <returns>The process defined by the settings; otherwise, null.</returns>
        private IExcelProcess CreateExcelProcess()
        {
            var defaults = GetWorkbookOptions();
            // Without options there are no start settings, so no process is created.
            if (defaults == null)
                return null;

            // Cache workbook defaults for future use of the code storage (since
            // this is a static class and GetWorkbookDefaultOptions only has an
            // instance member).
            WorkbookDefaultOptions.ProjectSettings = defaults;

            var startOptions = new ExcelStartOptions
            {
                StartMethod = defaults.ExcelStartMethod,
                SecondsToWait = defaults.SecondsToWaitForExcel,
            };

            // Start options that can be changed after launching the Excel instance
            // (e.g. Visibility, DisplayAlerts) are passed separately, since the
            // process is re-used anyway.
            var options = new ExcelProcessOptions
            {
                DisplayAlerts = defaults.DisplayAlerts,
                Visible = defaults.ShowExcelWindow,
                ExcelFileConflictResolution = ExcelFileConflictResolution.None,
                ExcelProcessMode = ExcelProcessMode.ReuseIfExists,
                ExistingExcelProcessAction = ExistingExcelProcessAction.None,
            };

            return _context.GetGlobalExcelProcessFactory().GetProcess(startOptions, options);
        }

        private void EnsureProcessHealth()
        {
            // A null process counts as healthy. There is nothing to dispose, and the caller
            // creates one.
            if (_excelProcess?.IsAlive() ?? true)
                return;

            // Global process termination by external factors or errors
            _excelProcess.Dispose();
            _excelProcess = null;

            // Clear UI automation cache
            _context.ResetAppManager();
        }

        private Task OnExecutionCompleted(ExecutorCompletedCallbackParameters parameters)
        {
            Dispose();
            return Task.CompletedTask;
        }

        private void RegisterExecutorCallback(IWorkflowRuntime workflowRuntime)
        {
            workflowRuntime.AddExecutorCompletedCallback(OnExecutionCompleted);
        }
    }
}
