/*
 * Resource root node whose children are returned as a new list holding only resource items,
 * ordered by resource type, then source item type name, then name.
 */
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Studio.Plugin.Workflow.DataManager.ItemModels
{
    internal class DataManagerResourcesRootItemModel : DataManagerItemModel
    {
        public override IReadOnlyCollection<DataManagerItemModel> GetChildren(bool refresh = false)
        {
            return _children.OfType<DataManagerResourcesItemModel>().OrderBy(vm => vm.ResourceType)
                .ThenBy(vm => vm.SourceModelItem?.ItemType.ToString()).ThenBy(vm => vm.Name).ToList();
        }
    }
}
