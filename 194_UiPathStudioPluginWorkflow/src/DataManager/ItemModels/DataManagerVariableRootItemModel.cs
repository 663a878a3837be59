/*
 * Variable root node whose children are returned as a new list sorted by name; the stored list
 * keeps insertion order.
 */
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Studio.Plugin.Workflow.DataManager.ItemModels
{
    public class DataManagerVariableRootItemModel : DataManagerItemModel
    {
        public override IReadOnlyCollection<DataManagerItemModel> GetChildren(bool refresh = false)
        {
            return _children.OrderBy(vm => vm.Name).ToList();
        }
    }
}
