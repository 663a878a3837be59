namespace UiPath.Studio.ObjectBrowser.ProjectReferences.ViewModels.Interfaces
{
    using Contracts.Desktop.Trees;
    using Contracts.MVVM.ViewModel;
    using Contracts.Search;
    using Contracts.State;
    using Models.Interfaces;
    using Services.Interfaces;
    using App.Desktop.Trees;

    /// <summary>
    /// Project references tree, which also answers refresh requests and shares the object browser
    /// tree contract.
    /// </summary>
    public interface IProjectReferencesTreeViewModel : IGenericTreeViewModel, IMultiSelectContextMenuViewModel, IRefreshable, ITreeDragEvents, ISearchableViewModel, IInteractActiveItemViewModel, IRequestRefresh, ObjectBrowser.ViewModels.Interfaces.IObjectBrowserTreeCommon
    {
        /// <summary>
        /// The info bar service is supplied after construction, so messages can only be shown once
        /// this has been called.
        /// </summary>
        void SetInfobar(Studio.Contracts.Desktop.IInfoBarService infoBarService);

        /// <summary>The workflow changed in the designer without being saved: its references are read again at the next refresh.</summary>
        void NotifyRefreshProjectReferencesRequired(string workflowPath);
    }
}
