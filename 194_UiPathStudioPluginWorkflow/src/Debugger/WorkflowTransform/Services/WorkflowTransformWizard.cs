/*
 * Runs a workflow transform wizard on a selected model item. CanStart gates the start, and
 * StartAsync clears the output log, saves all documents through the connected proxy and asks the
 * transform to start. When the transform accepts, StartAsync raises InitShellRequest with the
 * item's variables and the workflow's arguments. IsActive and _startArgs are the shared state:
 * StartAsync sets them and Finish resets them before telling the transform to finish. Connect must
 * run before StartAsync, because StartAsync calls through _proxy.
 */
using System;
using System.Activities.Presentation.Model;
using System.Linq;
using System.Threading.Tasks;

using UiPath.Studio.Plugin.Workflow.Debugger.Execution.Services;
using UiPath.Studio.Plugin.Workflow.Debugger.Locals.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.WorkflowTransform.Models;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Common;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Voyager.Services;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.MVVM.Commands;

namespace UiPath.Studio.Plugin.Workflow.Debugger.WorkflowTransform.Services
{
    internal class WorkflowTransformWizard<TTransform> : MarshalByRefServiceBase, IWorkflowTransformWizard<TTransform>, IDuplexService<IWorkflowTransformWizardProxy<TTransform>>
        where TTransform : IWorkflowTransformService
    {
        private readonly TTransform _transform;
        private readonly IVariablesService _variablesService;
        private readonly Locals.Services.IWorkflowLocalsEditorService _workflowLocalsEditorService;
        private readonly IDesignerExecutionService _executionController;
        private readonly IOutputLoggerService _outputLoggerService;

        private StartArgs _startArgs;
        private IWorkflowTransformWizardProxy<TTransform> _proxy;

        /// <summary>
        /// The locals editor service is built once, here, from its factory. The factory may return
        /// null, which is why StartAsync calls it with ?.
        /// </summary>
        public WorkflowTransformWizard(TTransform transform, Func<Locals.Services.IWorkflowLocalsEditorService> workflowLocalsEditorServiceFactory, IVariablesService variablesService, IDesignerExecutionService executionController, IOutputLoggerService outputLoggerService)
        {
            _transform = transform;
            _workflowLocalsEditorService = workflowLocalsEditorServiceFactory();
            _variablesService = variablesService;
            _executionController = executionController;
            _outputLoggerService = outputLoggerService;
        }

        public ICommandDescription CommandDescription => _transform.CommandDescription;

        public bool IsActive { get; private set; }

        /// <summary>
        /// Three conditions must all hold. The execution controller must report Stopped, no run of
        /// this wizard may be active, and the transform must accept the item. A null execution
        /// controller makes IsAvailable false, so CanStart is false as well.
        /// </summary>
        public bool CanStart(ModelItem modelItem) => IsAvailable && IsActive == false && _transform.CanExecute(modelItem);

        /// <summary>
        /// The transform call is wrapped in an awaitable that can cross app domains. The lambda
        /// ignores the cancellation token it receives.
        /// </summary>
        public AppDomainAwaitable<ContinueExecutionResult> Continue(ContinueExecutionArgs args) => new AppDomainAwaitable<ContinueExecutionResult>((ct) => _transform.Continue(args));

        public event EventHandler<InitShellRequestArgs> InitShellRequest;

        /// <summary>
        /// The wizard's own state is reset before the transform is told to finish.
        /// </summary>
        public void Finish()
        {
            IsActive = false;
            _startArgs = null;
            _transform.Finish();
        }

        public string GetActivityId(ModelItem modelItem) => _transform.GetActivityId(modelItem);

        public async Task<bool> StartAsync(StartArgs args)
        {
            // Any missing required piece, including a null args, throws InvalidOperationException.
            // Its message is the parameter name "args".
            if (args == null || args.Designer == null || args.DesignerContext == null || args.ModelItem == null || args.WorkflowFilePath == null)
            {
                throw new InvalidOperationException($"{nameof(args)}");
            }
            _outputLoggerService.Clear();
            // The save is awaited before the transform starts. Both the job and its awaiter are
            // disposed once it completes.
            using (var job = _proxy.SaveAllAsync())
            using (var awaiter = job.AsAwaitable())
            {
                await awaiter;
            }
            _startArgs = args;
            // If the transform declines, the method returns false and IsActive stays false.
            // _startArgs keeps the declined args until Finish clears them.
            if (!_transform.Start(args))
            {
                return false;
            }
            _startArgs = args;
            IsActive = true;
            _workflowLocalsEditorService?.SetEditorContext(_startArgs.DesignerContext);
            // Variables in scope for the model item are described under the Workflow category. The
            // workflow's arguments are described under the Arguments category on the next line.
            var serializedWfVariables = _variablesService.GetVariables(args.Designer, args.ModelItem).Select(v => _variablesService.CreateVariableDescription(v, VariableCategory.Workflow, _startArgs.ModelItem)).ToList();
            var serializedArguments = _variablesService.GetArgumentsAsVariables(args.Designer).Select(v => _variablesService.CreateVariableDescription(v, VariableCategory.Arguments, _startArgs.ModelItem)).ToList();
            // Union merges the two lists and drops duplicates according to the description type's
            // equality.
            var request = new InitShellRequestArgs()
            {
                DesignerContext = _startArgs.DesignerContext,
                Variables = serializedWfVariables.Union(serializedArguments).ToList(),
                ActivityName = _startArgs.ModelItem.GetDisplayName(),
                DocumentationLink = _transform.DocumentationLink,
                ExecutionCommand = _transform.ExecutionCommand,
            };
            // With no subscriber, nothing is raised, but the start still counts as successful and
            // returns true.
            InitShellRequest?.Invoke(this, request);
            return true;
        }

        /// <summary>
        /// This is true only while the execution controller exists and reports Stopped.
        /// </summary>
        private bool IsAvailable => _executionController?.State == ExecutionState.Stopped;

        /// <summary>
        /// This stores the callback proxy used for saving. A second call replaces the first.
        /// </summary>
        public void Connect(IWorkflowTransformWizardProxy<TTransform> proxy)
        {
            _proxy = proxy;
        }
    }
}
