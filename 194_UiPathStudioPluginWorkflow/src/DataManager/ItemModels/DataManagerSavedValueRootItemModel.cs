/*
 * Saved-value root node whose children are returned as a new name-sorted list, leaving the stored
 * list's order unchanged.
 */
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Studio.Plugin.Workflow.DataManager.ItemModels
{
    public class DataManagerSavedValueRootItemModel : DataManagerItemModel
    {
        public override IReadOnlyCollection<DataManagerItemModel> GetChildren(bool refresh = false)
        {
            return _children.OrderBy(vm => vm.Name).ToList();
        }
    }
}
