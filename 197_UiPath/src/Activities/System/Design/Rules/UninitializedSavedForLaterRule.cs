/*
 * Flags each saved-for-later value in a workflow that is never initialized, or that is used at or
 * before the point where it is first initialized. The parser produces one info record per value,
 * holding its first usage, its first initialization and its consumers. Inspect filters these
 * records through IsUsedBeforeDefined and turns each remaining record into one message.
 */
namespace UiPath.Activities.System.Design.Rules
{
    using global::System.Collections.Generic;
    using global::System.Linq;
    using Api;
    using UiPath.Api;
    using Studio.Activities.Api.Analyzer.Rules;
    using Studio.Analyzer.Models;
    using Helpers;
    using UiPath.Activities.System.Design.Properties;

    internal static class UninitializedSavedForLaterRule
    {
        private const string RuleId = "ST-USG-025";

        internal static Rule<IWorkflowModel> Get(IHasFeature hasFeature)
        {
            var rule = new Rule<IWorkflowModel>(UiPath_System_Activities_Design.ST_USG_025_Name, RuleId, Inspect)
            {
                RecommendationMessage = UiPath_System_Activities_Design.ST_USG_025_Recommendation,
                ErrorLevel = global::System.Diagnostics.TraceLevel.Warning
            }.WithApplicableScopesIfSupported(new List<string> {"BusinessRule"}, hasFeature);

            return rule;
        }

        private static InspectionResult Inspect(IWorkflowModel workflowModel, Rule ruleInstance)
        {
            var traversalService = new SavedForLaterTreeParser();
            var savedForLaterInfos = traversalService.GetSavedForLaterInfo(workflowModel)
                .Where(IsUsedBeforeDefined).ToList();

            // Any flagged value makes the whole result an error, with one message per value, in
            // the order the parser returned them.
            if (savedForLaterInfos.Count > 0)
            {
                return new InspectionResult
                {
                    ErrorLevel = ruleInstance.ErrorLevel,
                    HasErrors = true,
                    Messages = new List<string>(savedForLaterInfos.Select(GetErrorMessage)),
                    RecommendationMessage = ruleInstance.RecommendationMessage
                };
            }

            return new InspectionResult
            {
                HasErrors = false
            };
        }

        private static bool IsUsedBeforeDefined(SavedForLaterInfo info)
        {
            if (info == null)
            {
                return false;
            }

            // A value with no initialization is flagged even when it is never used.
            if (info.FirstInitialization == null) // not initialized
            {
                return true;
            }

            if (info.FirstUsage == null) // not used => all is OK, we don't check initialization during defition
            {
                return false;
            }

            // Positions come from the parser's traversal order. A first usage at index 3 with
            // first initialization at index 5 is flagged, and equal indexes are flagged too, while
            // a usage at 6 after an initialization at 5 passes.
            return info.FirstUsage.TraversalIndex <= info.FirstInitialization.TraversalIndex;
        }

        private static string GetErrorMessage(SavedForLaterInfo info)
        {
            // Consumer activity names are joined with a comma and a space, for example "A, B".
            var consumerNames = string.Join(", ", info.ConsumersInfo.Select(x => x.ActivityName));
            // The message format depends on whether an initialization exists; only the initialized
            // variant also names the activity that initializes the value.
            return info?.FirstInitialization == null ? 
                string.Format(UiPath_System_Activities_Design.ST_USG_025_ErrorFormat_WhenNeverInitialized, info.SavedForLaterName, consumerNames) 
                : string.Format(UiPath_System_Activities_Design.ST_USG_025_ErrorFormat_WhenInitialized, info.SavedForLaterName, consumerNames,
                    info.FirstInitialization.ActivityName);
        }
    }
}
