/*
 * Root node for the resources section. It adds nothing to the shared root node behaviour and only
 * passes the owner and name on.
 */
using UiPath.Studio.App.Desktop.Controls;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.DataManager.ItemModels;

namespace UiPath.Studio.Plugin.Workflow.DataManager.ViewModels
{
    internal class DataManagerResourcesRootViewModel : DataManagerRootNodeViewModel
    {
        public DataManagerResourcesRootViewModel(IOwnable<DataManagerItemModel> owner, string name) : base(owner, name) {}
    }
}
