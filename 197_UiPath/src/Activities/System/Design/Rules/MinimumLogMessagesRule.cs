/*
 * Checks that a workflow contains at least one Log Message activity anywhere in its tree, and
 * reports one inspection message naming the workflow when it does not. Get builds the rule and
 * hands Inspect to it as the callback. Inspect then starts a recursive depth-first search at the
 * workflow root, which stops as soon as one match is found.
 */
namespace UiPath.Activities.System.Design.Rules
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Diagnostics;
    using Studio.Analyzer.Models;
    using Studio.Activities.Api.Analyzer.Rules;
    using Activities.System.Design.Properties;

    internal static class MinimumLogMessagesRule
    {
        private const string RuleId = "ST-USG-020";
        private const TraceLevel WorkflowErrorLevel = TraceLevel.Warning;

        /// <summary>
        /// Matching uses the full assembly-qualified type name, so an activity's Type string
        /// matches only when it carries the same assembly identity as the referenced LogMessage
        /// type.
        /// </summary>
        private static String LogMessageType = typeof(Core.Activities.LogMessage).AssemblyQualifiedName;

        internal static Rule<IWorkflowModel> Get()
        {
            var rule = new Rule<IWorkflowModel>(UiPath_System_Activities_Design.ST_USG_020_Name, RuleId, Inspect)
            { RecommendationMessage = UiPath_System_Activities_Design.ST_USG_020_Recommendation, DefaultErrorLevel =  WorkflowErrorLevel};
            return rule;
        }

        private static InspectionResult Inspect(IWorkflowModel workflowModel, Rule ruleInstance)
        {
            // search for LogMessage in all branches of the workflow
            bool containsLogMessage = WalkThrough(workflowModel.Root);

            // A found log message yields a result with no errors; otherwise the error level and
            // recommendation are read from the rule instance rather than the constants above, so a
            // level configured on the instance is the one reported.
            return containsLogMessage ? new InspectionResult()
            {
                HasErrors = false,
            } : new InspectionResult()
            {
                ErrorLevel = ruleInstance.ErrorLevel,
                HasErrors = true,
                RecommendationMessage = ruleInstance.RecommendationMessage,
                InspectionMessages = new List<InspectionMessage>
                {
                    new InspectionMessage
                    {
                        Message = string.Format(UiPath_System_Activities_Design.ST_USG_020_ErrorFormat,
                            workflowModel.DisplayName)
                    }
                },
            };
        }


        private static bool WalkThrough(IActivityModel activityModel)
        {
            // A null node, including a null workflow root, counts as containing no log message.
            if (activityModel == null)
            {
                return false;
            }

            if (activityModel.Type.Equals(LogMessageType))
            {
                return true;
            }

            // The walk is pre-order and short-circuiting: the first subtree that contains a match
            // ends the whole walk with true.
            foreach (var activityModelChild in activityModel.Children)
            {
                if (WalkThrough(activityModelChild))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
