/*
 * Supplies context frames for business-sequence activities. From an activity's model item, it
 * reads workspace options off the workflow root and, when they exist, yields one frame that
 * exposes the workspace as a named argument. ContextTraceService resolves ActivityType with
 * Type.GetType and uses the result as its lookup key for this definition.
 */
using System;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.Project;

namespace UiPath.Studio.Plugin.Workflow.CommonScenarios.Models
{
    internal class BusinessSequenceContext : UiPath.Activities.Contracts.CommonScenarios.ContextDefinition
    {
        private readonly IExpressionTokenizer _expressionTokenizer;

        public BusinessSequenceContext(IExpressionTokenizer expressionTokenizer)
        {
            _expressionTokenizer = expressionTokenizer;
        }

        public override string ActivityType => BusinessProjectConstants.BusinessSequenceType.TypeAsText;

        public override IEnumerable<UiPath.Activities.Contracts.CommonScenarios.ContextFrame> GetContextFrames(ModelItem activity, UiPath.Activities.Contracts.CommonScenarios.ActivityContextType contextType)
        {
            // If the root's current value is not an ActivityBuilder, the helper receives null in
            // its place.
            var workspaceOptions = Utilities.WorkspaceHelper.GetWorkspaceOptions(activity.Root?.GetCurrentValue() as System.Activities.ActivityBuilder, _expressionTokenizer, BusinessProjectConstants.WorkbookTypeInfoDefinition);

            // When there are no workspace options, the sequence is empty and no frame is
            // contributed.
            if (workspaceOptions != null)
            {
                // The frame's single argument uses workspaceOptions.NameForLater as its
                // expression. contextType is ignored, so a Self lookup and a Parent lookup yield
                // the same frame, and it is produced only when enumerated.
                yield return new UiPath.Activities.Contracts.CommonScenarios.ContextFrame(activity, new[] { new UiPath.Activities.Contracts.CommonScenarios.ContextArgument(LocalizationResources.strings.BusinessProjectWorkspace_Name, workspaceOptions.NameForLater, Type.GetType(BusinessProjectConstants.WorkbookType.TypeAsText), "IsWorkspace") });
            }
        }
    }
}
