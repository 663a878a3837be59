using System.Collections.Generic;

namespace UiPath.Studio.Contracts.MVVM
{
    /// <summary>
    /// A view model whose several selected items can be run or deleted together (Enter or Delete on a
    /// multiple selection).
    /// </summary>
    public interface IMultiInteractActiveItemViewModel
    {
        void ExecuteItems(IEnumerable<object> items, object context = null);

        void DeleteItems(IEnumerable<object> items);
    }
}
