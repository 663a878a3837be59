using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Model;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling
{
    /// <summary>
    /// Tells which items of a workflow's model can be reached by execution, for the activity
    /// coverage of a run: items inside a comment-out block never run, and only activities that
    /// are no expressions are reported by the run's tracking.
    /// </summary>
    public static class ModelItemCoverageExtensions
    {
        /// <summary>The activity whose body is never scheduled.</summary>
        public const string CommentOutActivityTypeName = "UiPath.Core.Activities.CommentOut";

        /// <summary>
        /// True when one of the item's ancestors is a comment-out activity; the comment-out
        /// activity itself runs (it does nothing), so it is not commented.
        /// </summary>
        public static bool IsCommented(this ModelItem item, IRefactoringsService refactoringsService)
        {
            for (var parent = item?.Parent; parent != null; parent = parent.Parent)
            {
                if (parent.ItemType?.FullName == CommentOutActivityTypeName)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True for an activity that the run's tracking reports: an activity that is not an
        /// expression (expressions are evaluated as part of the activity that holds them).
        /// </summary>
        public static bool IsTracked(this ModelItem item) =>
            item.IsActivity()
            && !typeof(ITextExpression).IsAssignableFrom(item.ItemType);
    }
}
