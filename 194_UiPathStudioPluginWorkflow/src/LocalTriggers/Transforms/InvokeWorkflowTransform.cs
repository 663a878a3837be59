/*
 * Replaces a workflow with an activity that invokes it by relative path, binding arguments that
 * link the invoked workflow to the generated outer workflow. Three lazy sequences each contribute
 * at most one argument: stop-triggers, trigger event args and break. Each also adds the matching
 * property to the workflow's DynamicActivity when it is missing, so the invoked workflow declares
 * what the invoke passes. These property additions happen only when ToDictionary enumerates the
 * sequences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Activities;
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Models;
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Interfaces;
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using Microsoft.VisualBasic.Activities;
using Microsoft.CSharp.Activities;
using UiPath.Project;
using System.Activities.Presentation.ViewState;
using System.Collections;

namespace UiPath.Studio.Plugin.Workflow.LocalTriggers.Transforms
{
    using WorkflowInfo = UiPath.Studio.Plugin.Workflow.LocalTriggers.Models.WorkflowInfo;

    public class InvokeWorkflowTransform : IInvokeWorkflowTransform
    {
        private readonly IRefactoringsService _refactoringsService;

        public InvokeWorkflowTransform(IRefactoringsService refactoringsService)
        {
            _refactoringsService = refactoringsService;
        }

        public Activity? Transform(WorkflowInfo workflow, List<Activity> triggerActivities, List<Activity> handlerActivities, TransformArgs args)
        {
            // The keys differ across the three sequences, so ToDictionary sees no duplicates. When
            // reached from BranchTransform, the trigger list is empty, so only the stop-triggers
            // argument can be produced.
            var arguments = PrepareStopConditionArguments(handlerActivities, workflow.DynamicActivity, args.ExpressionLanguage)
                .Concat(PrepareTriggerArgsArguments(triggerActivities, workflow.DynamicActivity, args.ExpressionLanguage))
                .Concat(PrepareBreakArguments(triggerActivities, handlerActivities, workflow.DynamicActivity, args.ExpressionLanguage))
                .ToDictionary(kv => kv.Key, kv => kv.Value);

            var invokeActivity = _refactoringsService.GetInvokeWorkflowRefactoring().TryCreateInvokeActivityWithArguments(workflow.RelativePath, arguments);

            // Each generated activity gets its own generated IdRef in view state.
            WorkflowViewState.SetIdRef(invokeActivity, TriggerExtensions.GetGeneratedUniqueIdRef());

            return invokeActivity;
        }

        private IEnumerable<KeyValuePair<string, Argument>> PrepareStopConditionArguments(List<Activity> handlerActivities, DynamicActivity workflow, ExpressionLanguage expressionLanguage)
        {
            // Only the first stop-triggers activity found among all the handlers' activities
            // matters; one or many give the same single argument.
            var stopCondition = handlerActivities.SelectMany(a => a.GetAllActivitiesWithParent(true).Select(pair => pair.Item2)).ToList().FirstOrDefault(a => a.IsStopTriggersActivity(_refactoringsService));
            if (stopCondition == null) yield break;

            if (!workflow.Properties.Any(p => p.Name == "StopTriggersOutArgument"))
            {
                workflow.Properties.Add(new DynamicActivityProperty { Name = "StopTriggersOutArgument", Type = typeof(OutArgument<bool>) });
            }

            // The out argument binds to StopTriggersVariable, which ParallelTransform declares on
            // its outer Sequence, so a true value written by the invoked workflow reaches the
            // Parallel's completion condition.
            yield return new KeyValuePair<string, Argument>("StopTriggersOutArgument", "StopTriggersVariable".ToOutArgumentReference<bool>(expressionLanguage));
        }

        private IEnumerable<KeyValuePair<string, Argument>> PrepareBreakArguments(List<Activity> triggerActivities, List<Activity> handlerActivities, DynamicActivity workflow, ExpressionLanguage expressionLanguage)
        {
            // The break argument is added only when triggers exist and some handler activity is a
            // break or stop-triggers activity.
            if (!triggerActivities.Any()) yield break;

            if (!handlerActivities.SelectMany(a => a.GetAllActivitiesWithParent(true)).Any(a => a.Item2.IsBreakActivity(_refactoringsService) || a.Item2.IsStopTriggersActivity(_refactoringsService))) yield break;

            if (!workflow.Properties.Any(p => p.Name == "BreakTriggerScopeInArgument"))
            {
                workflow.Properties.Add(new DynamicActivityProperty { Name = "BreakTriggerScopeInArgument", Type = typeof(InArgument<string>) });
            }

            yield return new KeyValuePair<string, Argument>("BreakTriggerScopeInArgument", "BreakTriggerScopeVariableName".ToInArgumentValue<string>(expressionLanguage));
        }

        private IEnumerable<KeyValuePair<string, Argument>> PrepareTriggerArgsArguments(List<Activity> triggerActivities, DynamicActivity workflow, ExpressionLanguage language)
        {
            var trigger = triggerActivities.FirstOrDefault();
            if (trigger == null) yield break;

            var refactoring = _refactoringsService.GetTriggerRefactoringInstance();
            // The argument type depends on the trigger activity's type, so the expression and the
            // InArgument are built by reflection over that type.
            Type triggerArgumentsType = refactoring.GetTriggerArgsTypeFromActivity(trigger.GetType());

            // The expression text is TriggerEventArgs, compiled as Visual Basic for VisualBasic
            // and as C# for any other language value.
            var vbValue = Activator.CreateInstance((language == ExpressionLanguage.VisualBasic ? typeof(VisualBasicValue<>) : typeof(CSharpValue<>)).MakeGenericType(triggerArgumentsType), "TriggerEventArgs");
            var inArgumentType = typeof(System.Activities.InArgument<>).MakeGenericType(triggerArgumentsType);
            var inArgument = Activator.CreateInstance(inArgumentType, vbValue);

            if (!workflow.Properties.Any(p => p.Name == "TriggerEventArgs"))
            {
                workflow.Properties.Add(new DynamicActivityProperty { Name = "TriggerEventArgs", Type = inArgumentType });
            }

            // The dynamic cast lets the runtime convert the reflectively created InArgument to
            // Argument for the pair.
            yield return new KeyValuePair<string, Argument>("TriggerEventArgs", (dynamic)inArgument);
        }
    }
}
