/*
 * Wraps a resource's icon, model item, name, action factory and workflow id in a data manager item
 * model, typed by category. Only the exact, case-sensitive category "Excel/Select" gives the Excel
 * type. Every other value, including null, gives Other.
 */
using System.Activities.Presentation.Model;
using System.Windows.Media;
using UiPath.Studio.Plugin.Workflow.DataManager.ItemModels;
using UiPath.Studio.Plugin.Workflow.Resources.ProjectResources;

namespace UiPath.Studio.Plugin.Workflow.DataManager
{
    internal static class DataManagerResourceItemModelFactory
    {
        internal static DataManagerResourcesItemModel CreateResourceItemModel(string name, DrawingImage icon, string resourceCategory, ModelItem sourceModelItem, ProjectResourceActionFactory projectResourceActionFactory, string workflowId)
        {
            if (resourceCategory == "Excel/Select")
            {
                return new DataManagerResourcesItemModel(icon, sourceModelItem, name, ResourceItemType.Excel, projectResourceActionFactory, workflowId);
            }

            return new DataManagerResourcesItemModel(icon, sourceModelItem, name, ResourceItemType.Other, projectResourceActionFactory, workflowId);
        }
    }
}
