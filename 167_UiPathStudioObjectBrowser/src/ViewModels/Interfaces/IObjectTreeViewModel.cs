namespace UiPath.Studio.ObjectBrowser.ViewModels.Interfaces
{
    using System;
    using App.Desktop.TreeNodes;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Contracts.Desktop.Trees;
    using Contracts.MVVM;
    using Contracts.MVVM.ViewModel;
    using Contracts.Search;
    using Contracts.State;
    using Models;
    using Studio.ObjectBrowser.Services.Interfaces;
    using App.Desktop.Trees;
    using Studio.ObjectBrowser.NodeModels;

    /// <summary>
    /// Provides an abstraction for the descriptors view model.
    /// </summary>
    public interface IObjectTreeViewModel : ISelectableItemViewModel<TreeNodeViewModel<INodeModel>>, ITreeMultiDragEvents, IGenericTreeViewModel, IMultiSelectContextMenuViewModel, IRefreshable, ISearchableViewModel, IInteractActiveItemViewModel, IObjectTreeCopyPasteHandler, IMultiInteractActiveItemViewModel, IDisposable
    {
        /// <summary>
        /// Copy Objects from a source to a target with the option to make a deep copy.
        /// </summary>
        /// <param name="copyNodes">List of selected nodes</param>
        /// <param name="source">Source objects resource parent</param>
        /// <param name="targetNode">Destination node</param>
        /// <param name="copyChilds">Signals if we need to make a deep copy (with all children from selected nodes)</param>
        Task CopyObjects(ObjectModel[] copyNodes, LibrarySourceModel source, IObjectBrowserNodeViewModel targetNode, bool copyChilds);

        /// <summary>
        /// Loads the tree nodes asynchronously. Callers must await it before they use the nodes.
        /// </summary>
        Task InitializeNodesAsync();
    }
}
