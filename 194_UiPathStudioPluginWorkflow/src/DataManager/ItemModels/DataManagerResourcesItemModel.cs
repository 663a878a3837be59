/*
 * Data Manager tree node for a project resource. It extends the base node with a resource type, an
 * action factory and a workflow id, all fixed at construction.
 */
using System.Activities.Presentation.Model;
using System.Windows.Media;
using UiPath.Studio.Plugin.Workflow.Resources.ProjectResources;

namespace UiPath.Studio.Plugin.Workflow.DataManager.ItemModels
{
    public class DataManagerResourcesItemModel : DataManagerItemModel
    {
        public ResourceItemType ResourceType { get; }
        public ProjectResourceActionFactory ResourceActionFactory { get; }
        public string WorkflowId { get; }

        public DataManagerResourcesItemModel(DrawingImage icon, ModelItem sourceModelItem, string name, ResourceItemType resourceType, ProjectResourceActionFactory projectResourceActionFactory, string workflowId)
            : base(icon, sourceModelItem)
        {
            // Name is assigned here because the base constructor takes only the icon and the
            // source model item. It remains settable afterwards.
            Name = name;
            ResourceType = resourceType;
            ResourceActionFactory = projectResourceActionFactory;
            WorkflowId = workflowId;
        }
    }
}
