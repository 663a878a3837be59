/*
 * Runs a delayed debug start for a workflow transform served from another app domain, letting the
 * user edit variable values in the locals panel before execution begins. The inner wizard raises
 * an init request, and this proxy fills the locals, highlights the activity and asks the execution
 * manager to start delayed debugging. That start carries a continue callback and a stop callback.
 * Continue sends the edited values to the inner wizard and, on success, stores the returned
 * execution context. While that context exists, generated workflow and activity ids are mapped
 * back to the originals. Finish resets the shared state on idle, cancel, disconnect or when the
 * start document closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared.Extensions;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Common.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Common.Services;
using UiPath.Studio.Plugin.Workflow.Debugger.Locals.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Locals.Services;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Services;
using UiPath.Studio.Plugin.Workflow.Debugger.WorkflowTransform.Models;
using UiPath.Studio.Plugin.Workflow.Execution;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Robot.Models;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Voyager.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using ExecutionContext = UiPath.Studio.Plugin.Workflow.Debugger.WorkflowTransform.Models.ExecutionContext;
using IErrorsService = UiPath.Studio.Contracts.IErrorsService;

namespace UiPath.Studio.Plugin.Workflow.Debugger.WorkflowTransform.Services
{
    internal class WorkflowTransformWizardProxy<TTransform> : MarshalByRefServiceProxyBase<IWorkflowTransformWizard<TTransform>>, IWorkflowTransformWizardProxy<TTransform>, ILocalsExpressionEvaluator, IWorkflowContextConverter
        where TTransform : class, IWorkflowTransformService
    {
        public const string ValidationErrorIconKey = "InvalidInput";

        /// <summary>
        /// Holds the expression text committed for each variable name. Finish does not clear it, so
        /// values from an earlier session are restored into matching variables on the next init
        /// request, except entries FilterEmptyInput dropped as blank.
        /// </summary>
        private readonly Dictionary<string, string> _variableValues = new Dictionary<string, string>();
        private readonly IDispatcherService _dispatcherService;
        private readonly IDesignerNavigator _designerNavigator;
        private readonly IDocumentService _documentService;
        private readonly IErrorsServicesRepository _errorsServicesRepository;
        private readonly IExecutionManagerService _executionManager;
        private readonly IProjectLocalsEditorService _projectLocalsEditorService;
        private readonly IProjectLocalsService _projectLocalsService;
        private readonly IWorkflowContextConverterService _workflowContextConverterService;

        /// <summary>
        /// Set only after a successful continue; while it is null the session is still waiting for
        /// input. The document-closed and execution-state handlers rely on this to tell the two
        /// phases apart.
        /// </summary>
        private ExecutionContext _executionContext;
        private InitShellRequestArgs _startArgs;

        public WorkflowTransformWizardProxy(IAppDomainController appDomainController,
                                            IExecutionManagerService executionManager,
                                            IWorkflowContextConverterService workflowContextConverterService,
                                            IDocumentService documentService,
                                            Func<IProjectLocalsService> projectLocalsServiceFactory,
                                            Func<IProjectLocalsEditorService> projectLocalsEditorServiceFactory,
                                            IErrorsServicesRepository errorsServicesRepository,
                                            IDesignerNavigator designerNavigator,
                                            IDispatcherService dispatcherService)
            : base(appDomainController)
        {
            _executionManager = executionManager;
            // Each factory is called once here, and either result may be null; every use below
            // checks for that.
            _projectLocalsService = projectLocalsServiceFactory();
            _projectLocalsEditorService = projectLocalsEditorServiceFactory();
            _workflowContextConverterService = workflowContextConverterService;
            _documentService = documentService;
            _dispatcherService = dispatcherService;
            _designerNavigator = designerNavigator;
            _executionManager.ExecutionStateChanged += OnExecutionManagerStateChanged;
            _errorsServicesRepository = errorsServicesRepository;
            _documentService.DocumentClosed += OnDocumentClosed;
        }

        public AppDomainAwaitable<bool> SaveAllAsync()
            => new AppDomainAwaitable<bool>(async _ =>
            {
                await _documentService.SaveAll();
                return true;
            });

        /// <summary>
        /// Maps a generated workflow path and activity id back to the original workflow using the
        /// current execution context. For example, if the generated path matches and IdMap holds
        /// "1.5" -&gt; "3.2", the result names the original workflow and activity "3.2". Without a
        /// context, or for any other workflow, the input comes back unchanged.
        /// </summary>
        public ConvertResult Convert((string generatedWorkflow, string generatedActivityId) input)
        {
            var result = new ConvertResult(input.generatedWorkflow, input.generatedActivityId);

            if (_executionContext?.GeneratedWorkflowFilePath == input.generatedWorkflow)
            {
                var originalWorkflow = _executionContext.OriginalWorkflowFilePath;
                _executionContext.IdMap.TryGetValue(input.generatedActivityId, out var originalActivityId);
                
                result.Workflow = originalWorkflow;
                result.ActivityId = originalActivityId;
                // If cannot convert an activity, suppress it in the activity stack panel
                result.IsHidden = originalActivityId == null && input.generatedActivityId == "1.1";
            }

            return result;
        }

        /// <summary>
        /// Stops early if the execution manager cannot run the command or the workflow has no open
        /// document. Otherwise it prepares the locals and queues the delayed start with this
        /// proxy's continue and stop callbacks. It then prompts the user with a highlight and an
        /// info bar.
        /// </summary>
        private void HandleInitShellRequest(object sender, InitShellRequestArgs e)
        {
            if (!_executionManager.CanExecuteCommand(e.ExecutionCommand))
            {
                return;
            }

            var document = GetDocument(e.DesignerContext.WorkflowId);
            if (document == null)
            {
                return;
            }

            if (_projectLocalsService != null && _projectLocalsEditorService != null)
            {
                var variables = e.Variables;

                // ForEach changes the variable objects in place, so values entered earlier for the
                // same name appear in the category lists built below. Variables whose category is
                // neither Activity nor Workflow are left out.
                e.Variables.ForEach(v =>
                {
                    if (_variableValues.TryGetValue(v.Name, out var value))
                    {
                        v.Value = value;
                    }
                });

                var locals = new LocalsByCategory(e.DesignerContext.WorkflowId);
                locals[VariableCategory.Activity] = variables.Where(t => t.Category.Equals(VariableCategory.Activity)).ToList();
                locals[VariableCategory.Workflow] = variables.Where(t => t.Category.Equals(VariableCategory.Workflow)).ToList();
                _projectLocalsService.SetCustomLocals(locals);
                _projectLocalsEditorService.EnableEditing(this);
            }

            // This must be set before the highlight and info bar below, because ShowInfoBar
            // returns early while it is null.
            _startArgs = e;
            // The start is queued without awaiting, so this handler returns before the command is
            // processed. Errors from an earlier run are cleared just before it.
            _dispatcherService.BeginInvokeAsync(async () =>
            {
                ClearErrors();

                await _executionManager.ProcessExecutionCommand(e.ExecutionCommand,
                    new StartDelayedDebuggingArgs()
                    {
                        ContinueCallback = OnDelayedDebuggingContinued,
                        StopCallback = OnDelayedDebuggingCanceled
                    });
            });

            if (_projectLocalsService != null && _projectLocalsEditorService != null)
            {
                HighlightActivity(_startArgs?.DesignerContext);
                ShowInfoBar(strings.Debug_Delayed_EditVariablesAndContinue, null, _startArgs.DocumentationLink);
            }
        }

        /// <summary>
        /// Stores the edited text as the value without evaluating it, so any text is accepted here.
        /// Invalid values only surface later, as the error returned by the inner wizard's Continue.
        /// </summary>
        public Task<ExpressionResult> TryCommitValueExpression(string target, string expression, CancellationToken ct)
        {
            _variableValues[target] = expression;
            return Task.FromResult(new ExpressionResult { Value = expression });
        }

        /// <summary>
        /// After connecting, the proxy listens for init requests and, when the inner service
        /// supports duplex calls, connects itself as the callback side.
        /// </summary>
        protected override void OnAfterConnectToInnerService()
        {
            base.OnAfterConnectToInnerService();
            this.InnerService.InitShellRequest += HandleInitShellRequest;
            (this.InnerService as IDuplexService<IWorkflowTransformWizardProxy<TTransform>>)?.Connect(this);
        }

        /// <summary>
        /// Unsubscribes first so no init request arrives during teardown. Finish runs before the
        /// base disconnect because it calls InnerService.Finish.
        /// </summary>
        protected override void OnBeforeDisconnectFromInnerService()
        {
            this.InnerService.InitShellRequest -= HandleInitShellRequest;

            Finish();

            base.OnBeforeDisconnectFromInnerService();
        }

        private void HighlightActivity(IDesignerContext designerContext)
        {
            if (designerContext == null)
            {
                return;
            }

            // The nested initializer sets Id on the ActivityId object WorkflowHighlight already
            // holds rather than assigning a new object.
            var highlight = new WorkflowHighlight()
            {
                ActivityId = { Id = designerContext.ActivityId },
                WorkflowId = designerContext.WorkflowId,
                Type = HighlightType.FullHighlight
            };

            _designerNavigator.Highlight(highlight);
        }

        private void ClearErrors() => _errorsServicesRepository.Clear();

        private void ClearHighlighting()
        {
            if (_startArgs?.DesignerContext?.WorkflowId != null)
            {
                _designerNavigator.ClearHighlighting(_startArgs.DesignerContext.WorkflowId);
            }
        }

        private void ClearLocals()
        {
            _projectLocalsEditorService?.DisableEditing();
            _projectLocalsService?.Clear();
        }

        private void CloseInfoBar()
        {
            if (_startArgs == null)
            {
                return;
            }

            var document = GetDocument(_startArgs.DesignerContext.WorkflowId);
            if (document == null)
            {
                return;
            }

            _dispatcherService.Invoke(() =>
            {
                _documentService.GetEditor(document)?.CloseInfoBar();
            }, forceInvoke: true);
        }

        /// <summary>
        /// Returns session state to idle: locals, highlighting, optionally errors, the converter
        /// service, the stored context and start arguments, and finally the inner wizard.
        /// cleanErrors is false only when a cancel passes false.
        /// </summary>
        private void Finish(bool cleanErrors = true)
        {
            ClearLocals();
            ClearHighlighting();
            if (cleanErrors)
            {
                ClearErrors();
            }
            _workflowContextConverterService.Reset();

            _executionContext = null;
            _startArgs = null;

            this.InnerService.Finish();
        }

        private IWorkflowDocument GetDocument(string workflowId) => _documentService.Documents.OfType<IWorkflowDocument>().FirstOrDefault(d => d.WorkflowId == workflowId);

        #region Event Handlers

        /// <summary>
        /// Closes the info bar before Finish, because CloseInfoBar needs _startArgs to find the
        /// document and Finish sets it to null.
        /// </summary>
        private Task OnDelayedDebuggingCanceled(bool clearErrors = true)
        {
            CloseInfoBar();
            Finish(clearErrors);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Closes the locals editor, removes blank values and sends the rest to the inner wizard's
        /// Continue, awaiting the result. On error, the session keeps waiting and shows the
        /// message. On success, it stores the context, clears the input UI and returns a callback
        /// that configures the run.
        /// </summary>
        private async Task<ContinueDelayedDebuggingResult> OnDelayedDebuggingContinued()
        {
            await (_projectLocalsEditorService?.CloseEditor() ?? Task.CompletedTask);

            // Blank entries are removed from _variableValues itself, so they are neither sent now
            // nor restored in a later session.
            FilterEmptyInput();

            ContinueExecutionResult result;
            using (var job = this.InnerService.Continue(new ContinueExecutionArgs { VariableValues = _variableValues }))
            using (var awaiter = job.AsAwaitable())
            {
                result = await awaiter;
            }

            if (!string.IsNullOrEmpty(result.Error))
            {
                ShowInfoBar(result.Error, ValidationErrorIconKey);
                _errorsServicesRepository.FocusErrors();

                // Failure leaves _startArgs, the custom locals and the entered values in place, so
                // the user can correct them and continue again.
                return new ContinueDelayedDebuggingResult { Success = false };
            }

            // _startArgs is kept here because UpdateExecutionConfig still reads it when the
            // returned callback runs.
            CloseInfoBar();
            _executionContext = result.ExecutionContext;
            ClearLocals();
            ClearErrors();

            // The proxy registers as converter only when a map exists, since Convert calls
            // TryGetValue on IdMap directly.
            if (_executionContext.IdMap != null)
            {
                _workflowContextConverterService.SetConverter(this);
            }

            return new ContinueDelayedDebuggingResult
            {
                Success = true,
                UpdateExecutionConfig = (config) => UpdateExecutionConfig(config, result.ExecutionContext)
            };
        }

        /// <summary>
        /// With a generated path, Trigger becomes RedirectToTemporaryFile and TriggerName becomes
        /// the start activity's name. With a null or empty path, Trigger becomes RunProject and
        /// TriggerName becomes the start document's display name.
        /// </summary>
        private void UpdateExecutionConfig(ExecutionConfig config, ExecutionContext context)
        {
            config.RedirectedStartDocumentPath = context.GeneratedWorkflowFilePath;
            config.StartDocument = _documentService.GetDocumentByWorkflowId(_startArgs.DesignerContext.WorkflowId);
            config.FlowControlActions = context.FlowControlActions;
            config.TriggerName = config.StartDocument?.DisplayName;
            config.Trigger = string.IsNullOrEmpty(context.GeneratedWorkflowFilePath) ? TriggerType.RunProject : TriggerType.RedirectToTemporaryFile;
            if (!string.IsNullOrEmpty(config.RedirectedStartDocumentPath))
            {
                config.TriggerName = _startArgs.ActivityName;
            }
            else
            {
                config.TriggerName = config.StartDocument?.DisplayName;
            }
        }

        /// <summary>
        /// Acts only while a delayed start is still waiting for input and the closed document is
        /// the one being started: it cancels the session and then stops execution.
        /// </summary>
        private async Task OnDocumentClosed(object sender, DocumentEventArgs e)
        {
            if (_startArgs != null &&
                _executionContext == null &&
                (e.Document as IWorkflowDocument)?.WorkflowId == _startArgs.DesignerContext.WorkflowId)
            {
                await OnDelayedDebuggingCanceled();
                await _executionManager.ProcessExecutionCommand(ExecutionCommand.Stop);
            }
        }

        /// <summary>
        /// Ignored while waiting for input, since no context exists yet. Once a continued run goes
        /// idle without restarting, the session ends; idle during a restart keeps it alive.
        /// </summary>
        private void OnExecutionManagerStateChanged(object sender, ExecutionStateChangedEventArgs e)
        {
            if (_executionContext == null)
            {
                return;
            }

            if (e.State == ExecutionState.Idle && !e.IsRestarting)
            {
                Finish();
            }
        }

        #endregion

        private void ShowInfoBar(string message, string iconKey = null, string docPageLink = null)
        {
            if (_startArgs == null)
            {
                return;
            }

            var document = GetDocument(_startArgs.DesignerContext.WorkflowId);
            if (document == null)
            {
                return;
            }
            ShowInfoBar(message, document, iconKey, docPageLink);
        }

        private void ShowInfoBar(string message, IDocument document,  string iconKey = null, string docPageLink = null)
        {
            ActionControlDescription action = null;
            // A documentation link adds a button whose label is the bracketed more-info text
            // followed by the link in parentheses.
            if (!string.IsNullOrEmpty(docPageLink))
            {
                action = new ButtonDescription { Label = $"[{strings.Debug_Delayed_MoreInfoCommandLabel}]({docPageLink})" };
            }

            _dispatcherService.Invoke(() =>
            {
                _documentService.GetEditor(document)?.ShowInfoBar(new InfoBarMessage(message, action, iconKey: iconKey));
            }, forceInvoke: true);
        }

        /// <summary>
        /// Iterates over a copy of the keys, because removing entries while enumerating the live
        /// Keys collection would throw.
        /// </summary>
        private void FilterEmptyInput()
        {
            foreach (var key in _variableValues.Keys.ToList())
            {
                if (string.IsNullOrWhiteSpace(_variableValues[key]))
                {
                    _variableValues.Remove(key);
                }
            }
        }
    }
}
