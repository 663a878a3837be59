/*
 * Builds the ST-USG-024 analyzer rule, which reports saved-for-later values that are written in a
 * workflow but never read. Inspect runs a new SavedForLaterTreeParser over the workflow and keeps
 * the names that have at least one creator and no consumer. Each kept name becomes one formatted
 * message. A list holding only "BusinessRule" is passed, together with the feature checker, to
 * WithApplicableScopesIfSupported.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Api;
using UiPath.Activities.System.Design.Properties;
using UiPath.Activities.System.Design.Rules.Helpers;
using UiPath.Studio.Activities.Api.Analyzer.Rules;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Activities.System.Design.Rules
{
    internal static class UnusedSavedForLaterRule
    {
        private const string RuleId = "ST-USG-024";

        internal static Rule<IWorkflowModel> Get(IHasFeature hasFeature)
        {
            var workflowRule = new Rule<IWorkflowModel>(
                UiPath_System_Activities_Design.ST_USG_024_Name,
                RuleId,
                Inspect)
            {
                RecommendationMessage = UiPath_System_Activities_Design.ST_USG_024_Recommendation,
                ErrorLevel = global::System.Diagnostics.TraceLevel.Warning
            };

            var applicableScopes = new List<string>()
            {
                "BusinessRule"
            };

            var rule = workflowRule.WithApplicableScopesIfSupported(applicableScopes, hasFeature);
            return rule;
        }

        private static InspectionResult Inspect(IWorkflowModel workflowModel, Rule ruleInstance)
        {
            var parser = new SavedForLaterTreeParser();
            // A new parser is created for each inspection because the parser accumulates state.
            // Because the parser groups occurrences by name, each name yields at most one message.
            var savedForLaterInfos = parser.GetSavedForLaterInfo(workflowModel).Where(IsUnused).Select(x => x.SavedForLaterName).ToList();
            if (savedForLaterInfos.Count > 0)
            {
                return new InspectionResult
                {
                    ErrorLevel = ruleInstance.ErrorLevel,
                    HasErrors = true,
                    Messages = new List<string>(savedForLaterInfos.Select(v => string.Format(UiPath_System_Activities_Design.ST_USG_024_ErrorFormat, v))),
                    RecommendationMessage = ruleInstance.RecommendationMessage
                };
            }

            return new InspectionResult {HasErrors = false};
        }

        /// <summary>
        /// Order is not considered here. A value that is written and then read is not reported, and
        /// a value that is read but never written has no FirstInitialization, so it is not reported
        /// either.
        /// </summary>
        private static bool IsUnused(SavedForLaterInfo info) =>
            info?.FirstInitialization != null && info?.FirstUsage == null;
    }
}
