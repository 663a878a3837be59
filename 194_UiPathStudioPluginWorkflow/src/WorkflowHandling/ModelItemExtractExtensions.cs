using System.Activities;
using System.Activities.Presentation.Model;
using UiPath.Studio.Plugin.Workflow.Extensions;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling
{
    public static class ModelItemExtractExtensions
    {
        /// <summary>
        /// Whether the item can be taken out of its workflow (extracted, or surrounded by another
        /// activity): an activity that is not the workflow's root nor the root's own activity.
        /// </summary>
        public static bool CanBeExtracted(this ModelItem item)
        {
            if (!item.IsActivity() || item == item.Root || item.Parent == null)
            {
                return false;
            }

            return !(item.Parent == item.Root && typeof(ActivityBuilder).IsAssignableFrom(item.Root.ItemType));
        }
    }
}
