/*
 * Builds a Studio analyzer rule that warns when an Excel application card holds no real work. Get
 * wraps Inspect into a warning-level rule and passes hasFeature to the calls that may add a
 * documentation link and the BusinessRule scope. Inspect flags a model only when its type matches
 * ExcelApplicationCard and HasNoChildren finds no children, or only CommentOut activities, either
 * directly under the card or under its first child.
 */
using System.Linq;
using UiPath.Api;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Studio.Activities.Api.Analyzer.Rules;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Excel.Activities.Design.Rules
{
    internal static class EmptyExcelCardRule
    {
        private const string RuleId = "XL-DBP-027";
        /// <summary>
        /// Compared with each child's type name after the assembly part is stripped, so
        /// commented-out activities do not count as content.
        /// </summary>
        private const string CommentOutActivityName = "UiPath.Core.Activities.CommentOut";

        internal static UiPath.Studio.Activities.Api.Analyzer.Rules.Rule<IActivityModel> Get(IHasFeature hasFeature)
        {
            return new UiPath.Studio.Activities.Api.Analyzer.Rules.Rule<IActivityModel>(
                UiPath_Excel_Activities_Design.XL_DBP_027_Name, RuleId, Inspect)
            {
                RecommendationMessage = UiPath_Excel_Activities_Design.XL_DBP_027_Recommendation,
                ErrorLevel = System.Diagnostics.TraceLevel.Warning
            }.WithDocumentationLinkIfSupported(RuleId, hasFeature)
                .WithApplicableScopesIfSupported(new System.Collections.Generic.List<string> { "BusinessRule" }, hasFeature);
        }

        /// <summary>
        /// A flagged card's message names it by DisplayName; a passing model gets a result with
        /// only HasErrors set to false.
        /// </summary>
        private static InspectionResult Inspect(IActivityModel workflowModel, UiPath.Studio.Activities.Api.Analyzer.Rules.Rule ruleInstance)
        {
            return IsExcelApplicationCard(workflowModel) && HasNoChildren(workflowModel)
                ? new InspectionResult
                {
                    ErrorLevel = ruleInstance.ErrorLevel,
                    HasErrors = true,
                    Messages = new System.Collections.Generic.List<string>
                    {
                        string.Format(UiPath_Excel_Activities_Design.XL_DBP_027_ErorFormat, workflowModel.DisplayName)
                    },
                    RecommendationMessage = ruleInstance.RecommendationMessage,
                    DocumentationLink = ruleInstance.GetDocumentationLink()
                }
                : new InspectionResult {HasErrors = false};
        }

        /// <summary>
        /// Compares the full assembly-qualified name, so a type from a differently named or
        /// versioned assembly will not match.
        /// </summary>
        private static bool IsExcelApplicationCard(IActivityModel workflowModel) =>
            workflowModel.Type == typeof(ExcelApplicationCard).AssemblyQualifiedName;

        private static bool HasNoChildren(IActivityModel applicationCardModel)
        {
            if (HasEmptyChildrenList(applicationCardModel))
                return true;

            // The card's first child is taken as its body; only that child's children are checked,
            // so content in later children of the card is not looked at.
            var sequence = applicationCardModel.Children.First();
            return HasEmptyChildrenList(sequence);
        }

        /// <summary>
        /// True for a null model, a null or empty Children list, or a list where every child parses
        /// to the CommentOut name.
        /// </summary>
        private static bool HasEmptyChildrenList(IActivityModel activityModel)
        {
            return
                activityModel?.Children == null
                || activityModel.Children.Count < 1
                || !activityModel.Children.AsEnumerable()
                    .Any(a => !ParseActivityName(a)
                    .Equals(CommentOutActivityName));
        }

        private static string ParseActivityName(IActivityModel activity)
        {
            try
            {
                // Type holds an assembly-qualified name; the part before the first comma is the
                // namespace-qualified type name.
                return activity.Type.Split(',')[0];
            }
            catch
            {
                // A null Type makes Split throw; the empty result never equals
                // CommentOutActivityName, so that child counts as content.
                return string.Empty;
            }
        }
    }
}
