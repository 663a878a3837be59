/*
 * Turns one loaded workflow into the activity placed in a branch of the generated parallel. Its
 * activities are split into trigger activities and handler activities, and that split decides the
 * route. If there are trigger activities, the workflow goes through the trigger-scope transform.
 * If there are only handlers, it goes through the invoke-workflow transform. With neither, the
 * workflow's own implementation is returned. The refactorings service supplies the tests for what
 * counts as a trigger or a trigger scope.
 */
using System.Collections.Generic;
using System.Linq;
using System.Activities;
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Models;
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Interfaces;
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Project;
using System.Activities.Statements;
using System.Activities.Presentation.ViewState;

namespace UiPath.Studio.Plugin.Workflow.LocalTriggers.Transforms
{
    using WorkflowInfo = UiPath.Studio.Plugin.Workflow.LocalTriggers.Models.WorkflowInfo;

    public class BranchTransform : IBranchTransform
    {
        private readonly ITriggerScopeTransform _triggerScopeTransform;
        private readonly IInvokeWorkflowTransform _invokeWorkflowTransform;
        private readonly IRefactoringsService _refactoringsService;

        public BranchTransform(
            ITriggerScopeTransform triggerScopeTransform,
            IInvokeWorkflowTransform invokeWorkflowTransform,
            IRefactoringsService refactoringsService)
        {
            _triggerScopeTransform = triggerScopeTransform;
            _invokeWorkflowTransform = invokeWorkflowTransform;
            _refactoringsService = refactoringsService;
        }

        /// <summary>
        /// initializeBookmarkResumer reaches only the trigger-scope route; the invoke route does
        /// not receive it.
        /// </summary>
        public Activity? Transform(WorkflowInfo workflow, TransformArgs args, bool initializeBookmarkResumer = false)
        {
            ParseActivities(workflow.DynamicActivity, out var triggerActivities, out var handlerActivities);
            if (triggerActivities.Any())
            {
                return _triggerScopeTransform.Transform(workflow, triggerActivities, handlerActivities, args, initializeBookmarkResumer);
            }

            if (handlerActivities.Any())
            {
                return _invokeWorkflowTransform.Transform(workflow, triggerActivities, handlerActivities, args);
            }

            return workflow.DynamicActivity.Implementation.Invoke();
        }

        /// <summary>
        /// Each enumerated element is a pair whose Item1 is used as the container and Item2 as the
        /// activity; both out lists are assigned on every return path.
        /// </summary>
        private void ParseActivities(DynamicActivity root, out List<Activity> triggerActivities, out List<Activity> handlerActivities)
        {
            triggerActivities = null;
            handlerActivities = null;
            var allActivities = root.GetAllActivitiesWithParent(true).ToList();

            if(!allActivities.Any())
            {
                // An empty workflow yields two references to the same empty list, so Transform
                // falls through to invoking the implementation.
                triggerActivities = handlerActivities = new List<Activity>();
                return;
            }

            // Triggers whose container is already a trigger scope are not collected here.
            var triggers = allActivities.Where(a => a.Item2.IsTriggerActivity(_refactoringsService) && !a.Item1.IsTriggerScopeActivity(_refactoringsService)).ToList();
            triggerActivities = triggers.Select(t => t.Item2).ToList();

            // The container of the first trigger becomes the handler parent; with no triggers, the
            // first activity that has a container is used instead.
            var parentTriggerScope = triggerActivities.Any()
                ? triggers.First().Item1
                : allActivities.First(a => a.Item1 != null).Item2;

            // When that parent is itself a trigger scope, no triggers are returned and the whole
            // implementation becomes the only handler, so Transform takes the invoke-workflow
            // route.
            if (parentTriggerScope.IsTriggerScopeActivity(_refactoringsService))
            {
                triggerActivities.Clear();
                handlerActivities = new List<Activity>() { root.Implementation.Invoke() };
                return;
            }

            // Handlers are the parent's direct children other than the triggers, e.g. a Sequence
            // holding one trigger and two other activities gives one trigger and two handlers.
            handlerActivities = parentTriggerScope.GetDirectChildren(false).Except(triggerActivities).ToList();
        }
    }
}
