/*
 * Builds the activity that listens for a set of triggers and runs a handler each time one fires.
 * Transform asks the invoke-workflow transform for the handler body and wraps it in an
 * ActivityAction typed by the trigger arguments. The trigger refactoring instance then creates the
 * trigger scope, using the scheduling mode of the first trigger, and an initializer activity may
 * be placed before it. Everything is finally wrapped in a Sequence carrying a break variable, and
 * each generated container gets its own IdRef.
 */
using System;
using System.Activities;
using System.Activities.Presentation.ViewState;
using System.Activities.Statements;
using System.Collections.Generic;
using System.Linq;
using UiPath.Platform.Triggers;
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Extensions;
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Interfaces;
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Models;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.LocalTriggers.Transforms
{
    using WorkflowInfo = UiPath.Studio.Plugin.Workflow.LocalTriggers.Models.WorkflowInfo;

    public class TriggerScopeTransform : ITriggerScopeTransform
    {
        private readonly IInvokeWorkflowTransform _invokeWorkflowTransform;
        private readonly IRefactoringsService _refactoringsService;

        public TriggerScopeTransform(IInvokeWorkflowTransform invokeWorkflowTransform, IRefactoringsService refactoringsService)
        {
            _invokeWorkflowTransform = invokeWorkflowTransform;
            _refactoringsService = refactoringsService;
        }

        /// <summary>
        /// initializeBookmarkResumer defaults to false; when true the returned tree is Sequence,
        /// then Sequence(initializer, trigger scope), instead of Sequence, then trigger scope.
        /// </summary>
        public Activity Transform(
           WorkflowInfo workflow,
           List<Activity> triggerActivities,
           List<Activity> handlerActivities,
           TransformArgs args,
           bool initializeBookmarkResumer = false)
        {

            var invokeWorkflow = _invokeWorkflowTransform.Transform(workflow, triggerActivities, handlerActivities, args);
            var triggerScope = BuildTriggerScope(triggerActivities, handlerActivities, invokeWorkflow, initializeBookmarkResumer);

            return WrapInsideSequenceWithBreakVariable(args, triggerScope);
        }

        private static Sequence WrapInsideSequenceWithBreakVariable(TransformArgs args, Activity triggerScope)
        {
            var sequence = new Sequence
            {
                Variables =
                {
                    "\"0\"".ToVariableWithDefaultValue<string>("BreakTriggerScopeVariableName",
                        args.ExpressionLanguage)
                },
                Activities =
                {
                    triggerScope
                }
            };

            // Each generated container gets its own IdRef from TriggerExtensions.
            WorkflowViewState.SetIdRef(sequence, TriggerExtensions.GetGeneratedUniqueIdRef());
            return sequence;
        }

        private Activity BuildTriggerScope(List<Activity> triggers,
            List<Activity> handlerActivities,
            Activity invokeWorkflow, bool initializeBookmarkResumer)
        {
            var schedulingMode = GetSchedulingMode(triggers);

            // The handler's argument type follows only the runtime type of the first trigger, so
            // the list must be non-empty with a non-null first entry, and triggers of mixed kinds
            // all get this one type.
            var triggerArgsType = _refactoringsService.GetTriggerRefactoringInstance().GetTriggerArgsTypeFromActivity(triggers.First().GetType());

            // Create an ActivityDelegate that accepts an InArgument
            dynamic handler = Activator.CreateInstance(typeof(ActivityAction<>).MakeGenericType(triggerArgsType));
            // The argument is named TriggerEventArgs; dynamic lets the generic Argument and
            // Handler be set without knowing the type at compile time.
            dynamic handlerArgument = Activator.CreateInstance(typeof(DelegateInArgument<>).MakeGenericType(triggerArgsType), "TriggerEventArgs");
            handler.Argument = handlerArgument;
            handler.Handler = invokeWorkflow;

            var triggerScopeActivity = _refactoringsService.GetTriggerRefactoringInstance().CreateTriggerScopeActivity(new CreateTriggerScopeArgs
            {
                TriggerSchedulingMode = schedulingMode,
                Triggers = triggers,
                Handler = handler
            });
            WorkflowViewState.SetIdRef(triggerScopeActivity, TriggerExtensions.GetGeneratedUniqueIdRef());

            if (initializeBookmarkResumer)
            {
                // The initializer comes first in the Sequence, so it runs before the trigger scope
                // starts.
                var initializeBookmarkResumerActivity = _refactoringsService.GetTriggerRefactoringInstance().CreateInitializerActivity();
                WorkflowViewState.SetIdRef(initializeBookmarkResumerActivity, TriggerExtensions.GetGeneratedUniqueIdRef());

                var sequence = new Sequence
                {
                    Activities = { initializeBookmarkResumerActivity, triggerScopeActivity }
                };
                WorkflowViewState.SetIdRef(sequence, TriggerExtensions.GetGeneratedUniqueIdRef());
                return sequence;
            }

            return triggerScopeActivity;
        }

        /// <summary>
        /// An empty list gives InterruptCurrent and a null first entry gives Default; otherwise the
        /// mode is read from the first trigger alone, e.g. for [A, B] A's mode is used.
        /// </summary>
        private TriggerActionSchedulingMode GetSchedulingMode(List<Activity> triggerActivities)
        {
            if (!triggerActivities.Any())
                return TriggerActionSchedulingMode.InterruptCurrent;

            var firstScopeActivity = triggerActivities.FirstOrDefault();
            if (firstScopeActivity == null)
            {
                return TriggerActionSchedulingMode.Default;
            }

            return _refactoringsService.GetTriggerRefactoringInstance().GetTriggerMode(firstScopeActivity);
        }
    }
}
