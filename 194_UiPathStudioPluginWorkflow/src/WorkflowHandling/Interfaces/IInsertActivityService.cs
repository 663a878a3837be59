/*
 * Contract for inserting an activity object into a designer and returning its ModelItem, at an
 * optional location with an offset.
 */
using System.Activities.Presentation.Model;
using UiPath.Studio.Plugin.Workflow.Contracts.Search;
using UiPath.Studio.Plugin.Workflow.Shared.Search;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Interfaces
{
    public interface IInsertActivityService
    {
        ModelItem InsertActivity(IDesignerOwner designer, object activity, string displayName = null,
            ActivityLocation location = null, int locationOffset = 0);

        /// <summary>
        /// This overload takes an ActivityLocationReference and has no defaults, so all five
        /// arguments must be passed.
        /// </summary>
        ModelItem InsertActivity(IDesignerOwner designer, object activity, string displayName,
            ActivityLocationReference location, int locationOffset);
    }
}
