/*
 * Builds the publish wizard page that lists each application with its publishable versions and
 * preselects one version per application, either from saved publish history or the highest
 * version. InitializeAsync fills Applications from the object publisher and subscribes handlers
 * that keep one checked version per application and keep ShowError and IsAllChecked in step. Save
 * records the checked version references in history, hands them to the publisher and adds its
 * NuGet files to the model. Applications starts empty, so InitializeAsync must run before Save or
 * CanSave give meaningful results.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.Wizards;
using UiPath.Studio.App.Desktop.LocalizationResources;
using UiPath.Studio.App.Publish.Services;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.ProjectPackager.Publish.Models;
using UiPath.Studio.Plugin.Workflow.Contracts.Publish.Interfaces;
using UiPath.Studio.Shared.Publish.Models;
using ResStrings = UiPath.Studio.Plugin.ProjectPackager.LocalizationResources.strings;

namespace UiPath.Studio.Plugin.ProjectPackager.Publish.ViewModels.ObjectBrowser
{
    internal sealed class PublishObjectBrowserViewModel : BasePublishWizardPageViewModel, IPublishObjectBrowserViewModel
    {
        private readonly IPublishSettingsHistoryService _publishSettingsHistoryService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IObjectPublisher _objectsPublisher;

        /// <summary>
        /// Written directly in InitializeAsync and in the version handler, because the property
        /// setter would push the value onto every application's selected version.
        /// </summary>
        private bool _isAllChecked;

        private bool _showError;
        private bool _enableSelections;

        public PublishObjectBrowserViewModel(
            IPublishContext publishContext,
            ICommand clearHistoryCommand,
            ICommandFactory commandFactory,
            IShortcutService shortcutService,
            IPublishSettingsHistoryService publishSettingsHistoryService,
            IMessageBoxService messageBoxService)
            : base(publishContext, clearHistoryCommand, commandFactory, shortcutService)
        {
            _publishSettingsHistoryService = publishSettingsHistoryService;
            _messageBoxService = messageBoxService;
            Title = SideBarTitle = strings.PublishWizard_ObjectBrowserPage_Caption;
            _enableSelections = true;

            // The publisher is read from the model once; every later call goes through this
            // reference.
            _objectsPublisher = Model.ObjectPublisher;
            Applications = new ObservableCollection<ApplicationViewModel>();
        }

        public bool ShowError
        {
            get => _showError;
            set
            {
                SetIfChanged(value, ref _showError);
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
            // Starts true and is ANDed with each added application's state, so it ends true only
            // when every added application has its chosen version checked; with no applications it
            // stays true.
            _isAllChecked = true;
            var objects = await _objectsPublisher.GetApplicationsForPublish();
            var publishedObject = _objectsPublisher.GetLibraryId();
            // Null when the service returns no entries or none matches this library id;
            // GetHistoryVersions then falls back to the highest version.
            var libraryHistory = _publishSettingsHistoryService.GetObjectLibraryEntries()?.FirstOrDefault(e => e.LibraryId == publishedObject);

            // Counted over all applications, including any that are skipped below for having no
            // versions.
            var isSingleAppMode = objects.Count() == 1;

            foreach (var obj in objects)
            {
                var versions = await _objectsPublisher.GetVersionsToPublish(obj);
                var libraryVersions = versions.Select(t => new NameReference { Name = t.Item1, Reference = t.Item2 });
                // The Select result is never null; the Any check skips applications without
                // versions, which guarantees highestVersion below is non-null.
                if (libraryVersions == null || !libraryVersions.Any())
                {
                    continue;
                }

                // Ordering is by parsed version where the name parses, then by name as a string.
                var highestVersion = libraryVersions
                    .OrderByDescending(x => Version.TryParse(x.Name, out var parsed) ? parsed : null)
                    .ThenByDescending(x => x.Name)
                    .FirstOrDefault();

                // Example: versions r1 (1.0), r2 (2.0) and r3 (3.0) with history {r2} give r2 in
                // both modes; with history {r9}, multi-app mode gives null, so nothing is checked,
                // while single-app mode gives r3.
                var versionToPublish = GetHistoryVersions(libraryHistory, libraryVersions, highestVersion, isSingleAppMode);

                var updatedVersions = libraryVersions.Select(x => new ApplicationVersionViewModel(x.Name, x.Reference)).ToList();
                foreach (var version in updatedVersions)
                {
                    // Only the version matching the chosen reference starts checked; a null choice
                    // leaves every version unchecked.
                    version.IsSelected = version.Reference == versionToPublish?.Reference;
                    // Subscribed after IsSelected is set, so the initial value does not trigger
                    // the handler.
                    version.PropertyChanged += VersionViewModel_PropertyChanged;
                }

                // When no version was chosen, SelectedVersion falls back to the highest version,
                // so the application still shows a version but stays unchecked.
                var application = new ApplicationViewModel(obj.Name, updatedVersions)
                {
                    SelectedVersion = updatedVersions.FirstOrDefault(v => v.Reference == versionToPublish?.Reference)
                        ?? updatedVersions.FirstOrDefault(v => v.Reference == highestVersion.Reference),
                };
                // A missing SelectedVersion counts as unchecked.
                _isAllChecked = _isAllChecked && (application.SelectedVersion?.IsSelected ?? false);
                // Subscribed after the initializer, so the initial SelectedVersion assignment does
                // not run the handler.
                application.PropertyChanged += ApplicationViewModel_PropertyChanged;
                Applications.Add(application);
            }
            ShowError = !HasSelectedVersions();
            // Needed because _isAllChecked was written directly and raised no notification.
            OnPropertyChanged(nameof(IsAllChecked));
        }

        public override void Save()
        {
            var libraryId = _objectsPublisher.GetLibraryId();
            // History is written only when a library id exists; it stores the references of
            // checked selected versions, which is an empty array when none are checked.
            if (libraryId != null)
            {
                var selectedVersions = Applications
                    .Select(a => a.SelectedVersion)
                    .Where(v => v?.IsSelected ?? false)
                    .ToArray();

                var objectLibraryEntry = new PublishObjectLibraryEntry
                {
                    LibraryId = libraryId,
                    VersionReferences = selectedVersions?.Select(v => v.Reference).ToArray()
                };

                _publishSettingsHistoryService.AddObjectLibraryEntry(objectLibraryEntry);
            }
            // The same checked selection is passed to the publisher, whether or not history was
            // written.
            var selectedApplications = Applications.Where(a => a.SelectedVersion.IsSelected).Select(a => a.SelectedVersion.Reference).ToList();

            _objectsPublisher.SaveObjects(selectedApplications);
            Model.NugetFileGroups.Add(_objectsPublisher.GetNugetFiles());
        }

        public override void ClearHistory()
        {
            _publishSettingsHistoryService.ClearObjectLibraryEntries();
        }

        /// <summary>
        /// Besides returning false, an empty selection shows an error message as a side effect.
        /// </summary>
        public override bool CanSave()
        {
            if (!HasSelectedVersions())
            {
                _messageBoxService.ShowError(ResStrings.PublishWindow_UiDescriptors_NoDescriptorsFound);
                return false;
            }
            return true;
        }

        /// <summary>
        /// True when at least one application's selected version is checked; a null SelectedVersion
        /// counts as unchecked.
        /// </summary>
        private bool HasSelectedVersions()
        {
            return Applications
                .Select(a => a.SelectedVersion)
                .Where(v => v?.IsSelected ?? false)
                .Count() > 0;
        }

        /// <summary>
        /// Pairs a version's display name with its reference; the reference is the identity used
        /// for history matching and selection.
        /// </summary>
        private sealed class NameReference
        {
            public string Name { get; set; }
            public string Reference { get; set; }
        }

        /// <summary>
        /// Returns the version to preselect, or null to leave the application unchecked; nulls
        /// happen only in multi-app mode when no listed version is in history.
        /// </summary>
        private NameReference GetHistoryVersions(PublishObjectLibraryEntry sourceLibraryHistory, IEnumerable<NameReference> versionReferences, NameReference highestVersion, bool singleAppMode)
        {
            if (sourceLibraryHistory == null)
            {
                return highestVersion;
            }

            // Takes the first match in list order, not the highest matching version.
            var libraryOptimization = versionReferences?
                .Where(v => sourceLibraryHistory.VersionReferences?.Any(historyVersion => v.Reference == historyVersion) == true)
                .FirstOrDefault();

            if (!singleAppMode)
            {
                return libraryOptimization;
            }

            return libraryOptimization ?? highestVersion;
        }

        /// <summary>
        /// When the user picks another version, the checked state moves with it. For example, if v1
        /// is checked and selected and v2 is picked, then any becomes true, v1 is cleared and v2
        /// becomes checked.
        /// </summary>
        private void ApplicationViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(ApplicationViewModel.SelectedVersion))
            {
                return;
            }

            var application = (ApplicationViewModel)sender;
            bool any = false;
            foreach (var version in application.Versions)
            {
                any = any || version.IsSelected;
                if (version != application.SelectedVersion)
                {
                    version.IsSelected = false;
                }
            }
            application.SelectedVersion.IsSelected = any;
        }

        /// <summary>
        /// No await runs inside, so the handler completes synchronously. Each change recomputes the
        /// error and all-checked state from scratch.
        /// </summary>
        private async void VersionViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(ApplicationVersionViewModel.IsSelected))
            {
                return;
            }
            ShowError = !HasSelectedVersions();
            // Written to the field directly, because the setter would overwrite every
            // application's checked state.
            _isAllChecked = Applications.All(a => a.SelectedVersion.IsSelected);
            OnPropertyChanged(nameof(IsAllChecked));
        }
    }
}
