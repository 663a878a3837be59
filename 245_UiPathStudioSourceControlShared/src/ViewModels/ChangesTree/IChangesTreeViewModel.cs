/*
 * A changes tree view model that combines generic tree, multi-select context menu, refresh, drag,
 * search and active-item behavior over a read-only change collection, and offers selection
 * queries.
 */
using System.Collections.Generic;
using UiPath.Studio.App.Desktop.Trees;
using UiPath.Studio.Contracts.Desktop.Trees;
using UiPath.Studio.Contracts.MVVM.ViewModel;
using UiPath.Studio.Contracts.Search;
using UiPath.Studio.Contracts.State;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.ViewModels.ChangesTree
{
    public interface IChangesTreeViewModel : IGenericTreeViewModel, IMultiSelectContextMenuViewModel, IRefreshable, ITreeDragEvents,
        ISearchableViewModel, IInteractActiveItemViewModel
    {
        IReadOnlyCollection<IChange> Changes { get; }
        /// <summary>
        /// The predicate takes a string and returns a nullable bool, so it has a third answer
        /// besides true and false.
        /// </summary>
        void FilterSelectAll(System.Func<string, bool?> isSelectedPredicate);
        IEnumerable<IChange> GetSelectedChanges();
        IEnumerable<ChangesTreeNodeViewModel> GetAllChangeNodes();
        void SelectAll(bool isSelected);
    }
}
