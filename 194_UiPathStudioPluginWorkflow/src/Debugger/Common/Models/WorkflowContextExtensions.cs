/*
 * Two contexts match when they are the same reference, or when the other is non-null and both the
 * workflow paths (compared with IsPathEqual) and the activity ids are equal.
 */
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Common.Models
{
    public static class WorkflowContextExtensions
    {
        public static bool IsMatching(this IWorkflowContext thisContext, IWorkflowContext otherContext)
        {
            if (ReferenceEquals(thisContext, otherContext))
            {
                return true;
            }

            if (otherContext == null)
            {
                return false;
            }

            return thisContext.WorkflowPath.IsPathEqual(otherContext.WorkflowPath) && thisContext.ActivityId == otherContext.ActivityId;
        }
    }
}
