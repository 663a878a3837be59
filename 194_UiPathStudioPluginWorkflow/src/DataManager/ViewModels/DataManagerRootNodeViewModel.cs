/*
 * Base for the Data Manager section roots: a parentless node over a new item model that carries
 * only the given name. It starts expanded, uses the name as its tooltip and stores the owner.
 */
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.DataManager.ItemModels;

namespace UiPath.Studio.Plugin.Workflow.DataManager.ViewModels
{
    internal class DataManagerRootNodeViewModel : TreeNodeViewModel<DataManagerItemModel>    
    {
        public DataManagerRootNodeViewModel(IOwnable<DataManagerItemModel> owner, string  name) : base(null, new DataManagerItemModel{ Name = name }, null, null)
        {
            IsExpanded = true;
            Owner = owner;
            Tooltip = name;
        }
    }
}
