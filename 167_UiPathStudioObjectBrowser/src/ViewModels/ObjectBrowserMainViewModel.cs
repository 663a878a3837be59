/*
 * Coordinates the two panels of the object browser: the object tree and the project references
 * tree. It tracks which tab is active and whether the window is shown, and it passes each child a
 * single visibility flag that combines the two. The project UI service is fetched lazily, on the
 * first visible notification, and only from then on do refresh events reach both children. When a
 * project closes, Reset drops that subscription and clears both trees, so the next visible
 * notification subscribes again.
 */
using System;
using UiPath.PackageExplorer.Core.Services;
using System.Windows;
using UiPath.Studio.App;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.MVVM;
using UiPath.Studio.Contracts.MVVM.ViewModel;
using UiPath.Studio.ObjectBrowser.ProjectReferences.ViewModels.Interfaces;
using UiPath.Studio.ObjectBrowser.ViewModels.Interfaces;

namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    public class ObjectBrowserMainViewModel : NotifyPropertyChangedImpl, IObjectBrowserMainViewModel
    {
        /// <summary>
        /// Invoked only inside NotifyUiVisibilityChanged, so the project UI service is not resolved
        /// while the browser has never been shown.
        /// </summary>
        private readonly Func<IProjectUIService> _getProjectUiService;
        private readonly IOpenPackageManagerService _openPackageManagerService;
        private readonly IOpenProjectSettingsService _openProjectSettingsService;


        private ObjectBrowserTab _activeTab;
        private bool _isObjectBrowserEnabled;
        /// <summary>
        /// Non-null exactly while OnProjectRefreshCompleted is subscribed; Reset sets it back to
        /// null so a later visible notification re-subscribes instead of doubling the handler.
        /// </summary>
        private IProjectUIService _projectUiService;

        public ObjectBrowserMainViewModel(
            IObjectMainTreeViewModel objectTreeViewModel,
            IProjectReferencesTreeViewModel projectReferences,
            IOpenPackageManagerService openPackageManagerService,
            IOpenProjectSettingsService openProjectSettingsService,
            IProjectService projectService,
            Func<IProjectUIService> getProjectUiService)
        {
            ObjectsViewModel = objectTreeViewModel;
            ProjectReferences = projectReferences;
            _openPackageManagerService = openPackageManagerService;
            _openProjectSettingsService = openProjectSettingsService;
            _getProjectUiService = getProjectUiService;
            // Every project close runs Reset, whether or not the window was ever shown.
            projectService.ProjectClosed += (sender, e) =>
            {
                Reset();
            };
        }
        
        #region Properties

        public bool IsObjectBrowserEnabled
        {
            get => _isObjectBrowserEnabled;
            set => SetIfChanged(value, ref _isObjectBrowserEnabled);
        }
        public bool IsUiVisible { get; private set; }

        public ICommandBase ManagePackagesCommand => _openPackageManagerService.OpenPackageManagerCommand;

        public ICommandBase ProjectSettingsCommand => _openProjectSettingsService.OpenProjectSettingsCommand;

        public IObjectMainTreeViewModel ObjectsViewModel { get; }

        public IProjectReferencesTreeViewModel ProjectReferences { get; }

        /// <summary>
        /// The setter ignores the assigned value: assigning either true or false makes the
        /// descriptors tab active.
        /// </summary>
        public bool ShowOjectBrowser
        {
            get => _activeTab == ObjectBrowserTab.Descriptors;
            set => SetActiveTab(ObjectBrowserTab.Descriptors);
        }

        public bool ShowProjectReferences
        {
            get => _activeTab == ObjectBrowserTab.ProjectReferences;
            set => SetActiveTab(ObjectBrowserTab.ProjectReferences);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Unsubscribes before clearing the field; clearing first would leave the handler attached
        /// to a service this object can no longer reach.
        /// </summary>
        public void Reset()
        {
            if (_projectUiService != null)
            {
                _projectUiService.RefreshCompleted -= OnProjectRefreshCompleted;
                _projectUiService = null;
            }

            ProjectReferences.Reset();
            ObjectsViewModel.Reset();
        }

        /// <summary>
        /// Both flags are raised because switching the tab flips one to true and the other to
        /// false. There is no equality check, so re-selecting the current tab still raises both
        /// events and re-pushes visibility.
        /// </summary>
        public void SetActiveTab(ObjectBrowserTab tab)
        {
            _activeTab = tab;

            OnPropertyChanged(nameof(ShowOjectBrowser));
            OnPropertyChanged(nameof(ShowProjectReferences));

            UpdateChildrenVisibility();
        }

        /// <summary>
        /// Example: the window becomes visible with the descriptors tab active, so ObjectsViewModel
        /// receives true and ProjectReferences receives false. The subscription is only created on
        /// a visible call; hiding the window keeps an existing one.
        /// </summary>
        internal void NotifyUiVisibilityChanged(bool isVisible)
        {
            IsUiVisible = isVisible;

            UpdateChildrenVisibility();

            if (isVisible && _projectUiService == null)
            {
                _projectUiService = _getProjectUiService();
                _projectUiService.RefreshCompleted += OnProjectRefreshCompleted;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Both trees refresh on every completed project refresh, in this order.
        /// </summary>
        private void OnProjectRefreshCompleted(object sender, EventArgs e)
        {
            ObjectsViewModel.HandleProjectRefresh();
            ProjectReferences.HandleProjectRefresh();
        }

        /// <summary>
        /// A child counts as visible only while its own tab is active and the whole window is
        /// shown, so a hidden window reports false to both children.
        /// </summary>
        private void UpdateChildrenVisibility()
        {
            ObjectsViewModel.NotifyUiVisibilityChanged(ShowOjectBrowser && IsUiVisible);
            ProjectReferences.NotifyUiVisibilityChanged(ShowProjectReferences && IsUiVisible);
        }

        #endregion
    }
}
