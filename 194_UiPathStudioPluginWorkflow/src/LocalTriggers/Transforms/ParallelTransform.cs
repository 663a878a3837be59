/*
 * Builds the outer workflow that runs the project's trigger workflows side by side. It is a
 * Sequence that declares StopTriggersVariable, runs the trigger initializer, then runs a Parallel
 * with one branch per qualifying workflow. Each branch comes from the branch transform, and its
 * trigger is recorded in the injected duplicate-id service, which is reset at the start of every
 * build. The Parallel completes once StopTriggersVariable is true, which the stop listener branch
 * or an invoked handler's out argument can set. Duplicate trigger ids abort the build with an
 * error message and an OperationCanceledException.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Activities;
using System.Activities.Statements;
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Models;
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Interfaces;
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using Microsoft.VisualBasic.Activities;
using Microsoft.CSharp.Activities;
using UiPath.Project;
using System.Activities.Presentation.ViewState;
using UiPath.Studio.Plugin.Workflow.Extensions;
using System.Windows;
using UiPath.Shared.Extensions;
using Parallel = System.Activities.Statements.Parallel;

namespace UiPath.Studio.Plugin.Workflow.LocalTriggers.Transforms
{
    public class ParallelTransform : IParallelTransform
    {
        /// <summary>
        /// Recreated by each Transform call and used by both the Sequence and the stop listener's
        /// Assign, so InitializeVariables must run before either is built.
        /// </summary>
        private Variable<bool> _stopVar;
        private readonly IBranchTransform _branchTransform;
        private readonly IRefactoringsService _refactoringsService;
        private readonly ITriggerWorkflowLoaderService _triggerWorkflowLoaderService;
        private readonly IDuplicateTriggerIdService _duplicateTriggerIdService;
        private readonly ISimpleMessageBoxService _simpleMessageBoxService;

        public ParallelTransform(
            IBranchTransform branchTransform, 
            IRefactoringsService refactoringsService,
            ITriggerWorkflowLoaderService triggerWorkflowLoaderService,
            IDuplicateTriggerIdService duplicateTriggerIdService,
            ISimpleMessageBoxService simpleMessageBoxService)
        {
            _branchTransform = branchTransform;
            _refactoringsService = refactoringsService;
            _triggerWorkflowLoaderService = triggerWorkflowLoaderService;
            _duplicateTriggerIdService = duplicateTriggerIdService;
            _simpleMessageBoxService = simpleMessageBoxService;
        }

        public Activity? Transform(TransformArgs args)
        {
            InitializeVariables(args.ExpressionLanguage);

            // Sequence runs its children in order, so the initializer completes before the
            // Parallel starts.
            var sequence = new Sequence
            {
                Variables = { _stopVar },
                Activities =
                {
                    BuildBookmarkInitializationActivity(),
                    BuildBigParallelActivity(args)
                }
            };

            WorkflowViewState.SetIdRef(sequence, TriggerExtensions.GetGeneratedUniqueIdRef());
            return sequence;
        }

        private void InitializeVariables(ExpressionLanguage expressionLanguage)
        {
            _stopVar = "false".ToVariableWithDefaultValue<bool>("StopTriggersVariable", expressionLanguage);
        }

        private Activity? BuildBookmarkInitializationActivity()
        {
            var refactoring = _refactoringsService.GetTriggerRefactoringInstance();
            Activity initializeTriggersActivity = refactoring.CreateInitializerActivity();

            WorkflowViewState.SetIdRef(initializeTriggersActivity, TriggerExtensions.GetGeneratedUniqueIdRef());
            return initializeTriggersActivity;
        }

        private Parallel BuildBigParallelActivity(TransformArgs args)
        {
            // A Parallel evaluates its CompletionCondition each time a branch completes and
            // cancels the remaining branches once it is true. The variable starts false, so
            // branches keep running until something sets it.
            var parallel = new Parallel() { CompletionCondition = "StopTriggersVariable".ToValue<bool>(args.ExpressionLanguage) };
            WorkflowViewState.SetIdRef(parallel, TriggerExtensions.GetGeneratedUniqueIdRef());

            // The injected service keeps ids from earlier builds, so it is cleared before this
            // run's triggers are recorded.
            _duplicateTriggerIdService.Reset();

            foreach (var otherWorkflowRelativePath in args.OtherWorkflows)
            {
                var workflow = _triggerWorkflowLoaderService.LoadWorkflow(otherWorkflowRelativePath);

                // Workflows that fail ShouldRunInParallel get no branch and take no part in the
                // duplicate check.
                if(workflow.DynamicActivity.ShouldRunInParallel(_refactoringsService, out var triggerActivity))
                {
                    parallel.Branches.Add(_branchTransform.Transform(workflow, args, false));
                    _duplicateTriggerIdService.Add(triggerActivity, otherWorkflowRelativePath);
                }

                // Cancellation is checked after each workflow, so a cancelled build stops between
                // loads.
                args.CancellationToken.ThrowIfCancellationRequested();
            }

            // The listener branch is added after all workflow branches. The duplicate check runs
            // only once every workflow is loaded, so the message lists all offending paths
            // together.
            AddStopTriggersListenerActivity(parallel);
            CheckDuplicateTriggerIds(args.ProjectDirectory);

            return parallel;
        }

        private void AddStopTriggersListenerActivity(Parallel parallelActivity)
        {
            // Without V2 trigger support no listener branch is added, and only handler out
            // arguments can end the Parallel.
            if (_refactoringsService.HasTriggerSupportV2)
            {
                var listenForStopTriggersSequence = new Sequence();
                WorkflowViewState.SetIdRef(listenForStopTriggersSequence, TriggerExtensions.GetGeneratedUniqueIdRef());
                var listenForStopTriggersActivity = _refactoringsService.GetTriggerRefactoringInstanceV2().CreateListenForStopTriggersActivity();
                WorkflowViewState.SetIdRef(listenForStopTriggersActivity, TriggerExtensions.GetGeneratedUniqueIdRef());
                listenForStopTriggersSequence.Activities.Add(listenForStopTriggersActivity);
                // When the listener finishes, setting the variable to true makes the Parallel
                // complete and cancel the workflow branches.
                var assignStopTriggersVariable = new Assign<bool> { To = _stopVar, Value = true };
                listenForStopTriggersSequence.Activities.Add(assignStopTriggersVariable);

                parallelActivity.Branches.Add(listenForStopTriggersSequence);
            }
        }

        private void CheckDuplicateTriggerIds(string projectDirectory)
        {
            if (!_duplicateTriggerIdService.Validate(out var invalidWorkflows))
            {
                // The message is the template, a blank line, then one project-relative path per
                // offending workflow.
                var error = new StringBuilder(LocalizationResources.strings.Triggers_Duplicate_Ids_Error_Template);
                error.AppendLine(); error.AppendLine();
                foreach (var workflow in invalidWorkflows)
                {
                    error.AppendLine(workflow.MakeRelative(projectDirectory, false));
                }

                _simpleMessageBoxService.Show(error.ToString(), null, MessageBoxImage.Error, MessageBoxButton.OK, null);
                // Throwing after the message box means Transform returns no activity for a build
                // with duplicate ids.
                throw new OperationCanceledException();
            }
        }
    }
}
