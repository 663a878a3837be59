/*
 * Declares a searchable, refreshable, multi-select tree view model with drag events, plus an
 * IsSupported check that callers can query.
 */
namespace UiPath.Studio.ObjectBrowser.ViewModels.Interfaces
{
    using Contracts.Desktop.Trees;
    using Contracts.MVVM.ViewModel;
    using Contracts.Search;
    using Contracts.State;
    using App.Desktop.Trees;

    public interface IObjectMachineSourceViewModel : IGenericTreeViewModel, IMultiSelectContextMenuViewModel, IRefreshable, ITreeDragEvents, ISearchableViewModel, IInteractActiveItemViewModel
    {
        bool IsSupported();
    }
}
