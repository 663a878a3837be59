/*
 * Forwards debugger commands to their services. Run, step, break and stop calls go to the workflow
 * executor, validation goes to the validation service, and breakpoint commands go to breakpoint
 * services that may be absent. The state-change and error events subscribe directly on the
 * executor. Dispose disposes the executor and sets it to null, so any later command or event
 * subscription throws NullReferenceException.
 */
using System;
using System.Threading.Tasks;

using UiPath.Activities.Contracts;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Services;
using UiPath.Studio.Plugin.Workflow.Execution.Services;

namespace UiPath.Studio.Plugin.Workflow.Execution.Services
{
    internal class ExecutionService : IExecutionService
    {
        private IWorkflowExecutor _executor;
        private readonly IExecutionValidationService _validationService;
        private readonly IProjectBreakpointsService _optionalBreakpointsService;
        private readonly IBreakpointsViewService _optionalBreakpointsViewService;

        /// <summary>
        /// Handlers are stored on the executor, not here. Subscribing therefore needs a live
        /// executor.
        /// </summary>
        public event EventHandler<ExecutionStateChangedEventArgs> ExecutionStateChanged
        {
            add => _executor.ExecutionStateChanged += value;
            remove => _executor.ExecutionStateChanged -= value;
        }

        public event EventHandler<ErrorArgs> ErrorReceived
        {
            add => _executor.ErrorReceived += value;
            remove => _executor.ErrorReceived -= value;
        }

        /// <summary>
        /// Each breakpoint factory is called once. Either result may be null, which the breakpoint
        /// commands allow for with ?.
        /// </summary>
        public ExecutionService(IWorkflowExecutor executor, IExecutionValidationService validationService, Func<IProjectBreakpointsService> breakpointsServiceFactory, Func<IBreakpointsViewService> breakpointsViewServiceFactory)
        {
            _optionalBreakpointsService = breakpointsServiceFactory();
            _optionalBreakpointsViewService = breakpointsViewServiceFactory();
            _executor = executor;
            _validationService = validationService;
        }

        public Task<ValidationOperationResult> Validate(IDocument document) => _validationService.ValidateAsync(document);

        public Task<ValidationOperationResult> Validate() => _validationService.ValidateAsync();

        public void ShowBreakpoints() => _optionalBreakpointsViewService?.ShowBreakpoints();
        public void ToggleBreakpoint() => _optionalBreakpointsService?.ToggleBreakpoint();
        public void Break() => _executor.Break();

        public Task GoToExecutionPointAsync() => _executor.GoToExecutionPointAsync();

        public Task RestartFromTop() => _executor.RestartFromTop();

        /// <summary>
        /// Maps each ContinueAction to the ErrorAction of the same name. Any other value returns a
        /// completed task without calling the executor.
        /// </summary>
        public Task Continue(ContinueAction action = ContinueAction.Continue)
        {
            switch (action)
            {
                case ContinueAction.Continue:
                    return _executor.Continue(ErrorAction.Continue);
                case ContinueAction.Abort:
                    return _executor.Continue(ErrorAction.Abort);
                case ContinueAction.Retry:
                    return _executor.Continue(ErrorAction.Retry);
                default:
                    return Task.CompletedTask;
            }
        }

        public Task StartExecution(ExecutionConfig config)
        {
            // Breakpoints are refreshed from the documents before the executor starts. The refresh
            // is skipped when no breakpoint service exists.
            _optionalBreakpointsService?.UpdateBreakpointsFromDocuments();
            return _executor.StartExecutionAsync(config);
        }

        public Task StepInto() => _executor.StepInto();

        public Task StepOut() => _executor.StepOut();

        public Task StepOver() => _executor.StepOver();

        /// <summary>
        /// Stop always passes true to the executor.
        /// </summary>
        public Task Stop() => _executor.Stop(true);

        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// When disposing is false, nothing is released here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _executor.Dispose();
                _executor = null;
            }
        }
        #endregion
    }
}
