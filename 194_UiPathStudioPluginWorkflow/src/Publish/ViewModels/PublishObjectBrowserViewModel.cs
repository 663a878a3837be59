/*
 * Builds the object-publishing page of the publish wizard. InitializeAsync asks the object
 * publisher for each application and its versions, picks one version per application from saved
 * history or from the highest version, and wraps them in application and version view models. Two
 * event handlers keep that state consistent afterwards: a change to a version's IsSelected
 * recomputes ShowError and the select-all flag, and a change to an application's SelectedVersion
 * moves the check mark to the newly shown version. Save writes the checked references to history
 * and to the publisher and adds its NuGet files to the model, while CanSave stops the step when
 * nothing is checked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.ObjectBrowser;
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Plugin.Workflow.Shared.Services;
using UiPath.Studio.App.Publish.Services;
using UiPath.Studio.Shared.Publish.Models;
using DesktopLocalizationResources = UiPath.Studio.App.Desktop.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow.Publish.ViewModels
{
    internal class PublishObjectBrowserViewModel : BasePublishWizardPageViewModel, IPublishObjectBrowserViewModel
    {
        private readonly IPublishSettingsHistoryService                             _publishSettingsHistoryService;
        private readonly IMessageBoxService                                         _messageBoxService;
        /// <summary>
        /// Obtained by casting the shared model's ObjectPublisher in the constructor; every load
        /// and save step goes through it.
        /// </summary>
        private readonly ObjectPublisher                                            _objectsPublisher;
        /// <summary>
        /// Backing field written directly during initialization and by the version handler, so the
        /// IsAllChecked setter's loop runs only for bound changes; those callers then raise the
        /// change notification by hand.
        /// </summary>
        private          bool                                                       _isAllChecked;
        private          bool                                                       _showError;
        private          bool                                                       _enableSelections;

        public PublishObjectBrowserViewModel(
            IPublishContext                  publishContext,
            ICommand                         clearHistoryCommand,
            ICommandFactory                  commandFactory,
            IShortcutService                 shortcutService,
            IPublishSettingsHistoryService   publishSettingsHistoryService,
            IObjectBrowserPublishService     objectBrowserPublishService,
            IMessageBoxService               messageBoxService)
            : base(publishContext, clearHistoryCommand, commandFactory, shortcutService)
        {
            _publishSettingsHistoryService = publishSettingsHistoryService;
            _messageBoxService = messageBoxService;
            Title = SideBarTitle = DesktopLocalizationResources.strings.PublishWizard_ObjectBrowserPage_Caption;
            _enableSelections = true;
            _objectsPublisher = Model.ObjectPublisher as ObjectPublisher;
            Applications = new ObservableCollection<ApplicationViewModel>();
        }

        public bool ShowError
        {
            get => _showError;
            set
            {
                SetIfChanged(value, ref _showError);
                // IsValid is derived from ShowError, so its change has to be announced here too.
                OnPropertyChanged(nameof(IsValid));
            }
        }

        public override bool IsValid => !ShowError;

        public ObservableCollection<ApplicationViewModel> Applications { get; }

        public bool IsAllChecked
        {
            get => _isAllChecked;
            set
            {
                SetIfChanged(value, ref _isAllChecked);
                // Pushes the value onto each application's currently shown version only; every
                // resulting IsSelected change goes through VersionViewModel_PropertyChanged, which
                // recomputes _isAllChecked from the actual states.
                foreach (var application in Applications)
                {
                    application.SelectedVersion.IsSelected = value;
                }
            }
        }

        public bool EnableSelections
        {
            get => _enableSelections;
            set => SetIfChanged(value, ref _enableSelections);
        }

        public override async Task InitializeAsync()
        {
            // Starts true and is ANDed with each application's selection below, so a single
            // unchecked application leaves the select-all box cleared.
            _isAllChecked = true;
            var applications = await _objectsPublisher.GetApplicationsForPublish();
            NameReference versionToPublish = null;
            var libraryId = _objectsPublisher.GetLibraryId();
            // History entries are matched by library id; when no entry exists this is null, which
            // makes GetHistoryVersions pick the highest version.
            var sourceLibraryHistory = ((IPublishPropertiesHistoryService)_publishSettingsHistoryService).GetObjectLibraryEntries()?.FirstOrDefault(e => e.LibraryId == libraryId);
            // With exactly one application a missing history match still falls back to the highest
            // version; with several, applications without a match start unchecked.
            var singleAppMode = applications.Count() == 1;

            foreach (var app in applications)
            {
                var versionsToPublish = await _objectsPublisher.GetVersionsToPublish(app);
                var versionReferences = versionsToPublish.Select(x => new NameReference { Name = x.Item1, Reference = x.Item2});
                // Applications with no versions are skipped and never added to Applications.
                if (versionReferences == null || !versionReferences.Any())
                {
                    versionToPublish = null;
                    continue;
                }

                // we don't know what version the history file includes, so we'll try to set the historical entry
                var highestVersion = versionReferences
                    .OrderByDescending(x => Version.TryParse(x.Name, out var parsed) ? parsed : null)
                    .ThenByDescending(x => x.Name)
                    .FirstOrDefault();

                // Versions are ranked by parsed System.Version descending, names that do not parse
                // sorting after all parsed ones, then by name descending; for example 1.10.0,
                // 1.9.0 and beta give 1.10.0 as the highest. versionToPublish is reset at the end
                // of every iteration, so each application gets its own lookup.
                if (versionToPublish == null)
                {
                    versionToPublish = GetHistoryVersions(sourceLibraryHistory, versionReferences, highestVersion, singleAppMode);
                }

                // create the application version VM model
                var versionViewModels = versionReferences
                    .Select(x => new ApplicationVersionViewModel(x.Name, x.Reference))
                    .ToList();
                foreach (var versionViewModel in versionViewModels)
                {
                    // Only the version matching the chosen reference starts checked; when the
                    // choice is null none of them is.
                    versionViewModel.IsSelected = versionViewModel.Reference == versionToPublish?.Reference;
                    versionViewModel.PropertyChanged += VersionViewModel_PropertyChanged;
                }

                // determine which model should use
                var applicationVersionViewModel = versionViewModels.FirstOrDefault(v => v.Reference == versionToPublish?.Reference)
                    ?? versionViewModels.FirstOrDefault(v => v.Reference == highestVersion.Reference);
                // The shown version is the chosen one, or the highest when nothing was chosen, so
                // in multi-application mode an application without a history match shows its
                // highest version unchecked.
                var applicationViewModel = new ApplicationViewModel(app.Name, versionViewModels) { SelectedVersion = applicationVersionViewModel };
                _isAllChecked = _isAllChecked && applicationViewModel.SelectedVersion?.IsSelected == true;
                // Subscribed after SelectedVersion is assigned in the initializer, so that initial
                // assignment does not run the check-mark transfer.
                applicationViewModel.PropertyChanged += ApplicationViewModel_PropertyChanged;
                Applications.Add(applicationViewModel);
                
                // reset
                versionToPublish = null; 
            }

            // Computed once all applications have been added; later updates come from the version
            // handler.
            ShowError = !HasSelectedVersions();

            // _isAllChecked was set through the field, so the binding is notified explicitly.
            OnPropertyChanged(nameof(IsAllChecked));
        }

        public override void Save()
        {
            var libraryId = _objectsPublisher.GetLibraryId();

            // History is stored only when the publisher reports a library id; the object save
            // below runs either way.
            if (libraryId != null)
            {
                var applicationLibraryHistory = new PublishObjectLibraryEntry
                {
                    LibraryId = libraryId,
                    VersionReferences = Applications.Select(a => a.SelectedVersion).Where(v => v?.IsSelected == true).Select(v => v.Reference).ToArray(),
                };
                
                _publishSettingsHistoryService.AddObjectLibraryEntry(applicationLibraryHistory);
            }

            // Only checked shown versions are handed to the publisher; the application handler
            // unchecks every other version whenever the shown one changes.
            var selectedApplicationVersions = Applications.Where(a => a.SelectedVersion.IsSelected).Select(a => a.SelectedVersion.Reference).ToList();
            _objectsPublisher.SaveObjects(selectedApplicationVersions);

            // Runs after SaveObjects, adding the publisher's NuGet file group to the shared model.
            Model.NugetFileGroups.Add(_objectsPublisher.GetNugetFiles());
        }

        public override void ClearHistory()
        {
            _publishSettingsHistoryService.ClearObjectLibraryEntries();
        }

        public override bool CanSave()
        {
            if (!HasSelectedVersions())
            {
                _messageBoxService.ShowError(LocalizationResources.strings.PublishWindow_UiDescriptors_NoDescriptorsFound);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Counts shown versions that are checked; an application whose SelectedVersion is null
        /// counts as unchecked.
        /// </summary>
        private bool HasSelectedVersions() => (Applications.Select(a => a.SelectedVersion)?.Where(v => v?.IsSelected == true)?.Count() ?? 0) > 0;

        /// <summary>
        /// Returns the highest version when there is no history entry; otherwise the first version
        /// whose reference appears among the stored references, falling back to the highest only in
        /// single-application mode and returning null otherwise.
        /// </summary>
        private NameReference GetHistoryVersions(
            PublishObjectLibraryEntry sourceLibraryHistory, IEnumerable<NameReference> versionReferences,
            NameReference highestVersion, bool singleAppMode)
        {
            if (sourceLibraryHistory == null)
                return highestVersion;

            var matchFromHistory = versionReferences?.Where(v => sourceLibraryHistory.VersionReferences?.Any(historyVersion => v.Reference == historyVersion) == true)
                ?.FirstOrDefault();

            if (!singleAppMode)
                return matchFromHistory;

            // for single app library we fall back to the newest version when history has no match
            return matchFromHistory ?? highestVersion;
        }

        private void ApplicationViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(ApplicationViewModel.SelectedVersion))
                return;

            var app = (ApplicationViewModel) sender;
            // Remembers whether any of the application's versions was checked, unchecks all but
            // the new one and gives it that state; switching from a checked 1.0 to 2.0 leaves 2.0
            // checked, while switching from an unchecked 1.0 leaves 2.0 unchecked.
            var anyItemSelected = false;
            foreach (var applicationVersionViewModel in app.Versions)
            {
                anyItemSelected |= applicationVersionViewModel.IsSelected;
                if (applicationVersionViewModel != app.SelectedVersion)
                    applicationVersionViewModel.IsSelected = false;
            }
            app.SelectedVersion.IsSelected = anyItemSelected;
        }
        
        /// <summary>
        /// Every IsSelected change, including those made by the other handler and the select-all
        /// setter, recomputes the error flag and the select-all state from scratch.
        /// </summary>
        private async void VersionViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(ApplicationVersionViewModel.IsSelected))
            {
                return;
            }

            ShowError = !HasSelectedVersions();
            _isAllChecked = Applications.All(a => a.SelectedVersion.IsSelected);
            OnPropertyChanged(nameof(IsAllChecked));
        }

        /// <summary>
        /// Pairs a version's display name with the reference that history matching, selection and
        /// saving compare on.
        /// </summary>
        private class NameReference
        {
            public string Name { get; set; }
            public string Reference { get; set; }
        }
    }
}
