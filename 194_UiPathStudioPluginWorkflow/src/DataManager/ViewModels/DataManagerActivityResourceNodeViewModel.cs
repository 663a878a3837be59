/*
 * Resource tree item for a workflow root variable. It fixes the resource type to Excel and passes
 * everything else unchanged to DataManagerResourcesItemModel.
 */
using System.Activities.Presentation.Model;
using System.Windows.Media;
using UiPath.Studio.Plugin.Workflow.DataManager.ItemModels;
using UiPath.Studio.Plugin.Workflow.Resources.ProjectResources;

namespace UiPath.Studio.Plugin.Workflow.DataManager.ViewModels
{
    public class DataManagerActivityResourceNodeViewModel: DataManagerResourcesItemModel
    {
        /// <summary>
        /// The variable's model item is passed as the base model's source model item.
        /// </summary>
        public DataManagerActivityResourceNodeViewModel(
            DrawingImage icon, ModelItem variableModelItem, string name, 
            ProjectResourceActionFactory resourceActionFactory, string workflowId) 
            : base(icon, variableModelItem, name, ResourceItemType.Excel, resourceActionFactory, workflowId)
        {
        }
    }
}
