/*
 * Backs the publish wizard page for package name, version, pre-release flag and release notes.
 * Edits are written into the shared publish model, and the indexer validates the version text and
 * the NuGet package name for the UI. The version text and the pre-release flag drive each other: a
 * parsed version sets the flag, toggling the flag rewrites the version, and the loop ends once the
 * values stop changing. Package names used before are kept per publish output type and offered as
 * history.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using UiPath.Project;
using UiPath.Studio.App.Desktop.LocalizationResources;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Publish.Services;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Workflow.Publish
{
    internal class PackagePropertiesViewModel : BasePublishWizardPageViewModel, IPackagePropertiesViewModel
    {
        public PackagePropertiesViewModel(
            IPublishContext publishContext,
            IPackagePropertiesHistoryService packagePropertiesHistoryService,
            ICommand clearHistoryCommand,
            ICommandFactory commandFactory,
            IShortcutService shortcutService)
            : base(publishContext, clearHistoryCommand, commandFactory, shortcutService)
        {
            _packagePropertiesHistoryService = packagePropertiesHistoryService;

            _packageName = Model.PackageName;
            PackageName = Model.PackageName;
            // History is loaded for the current output type only.
            PackageNameHistory = new ObservableCollection<string>(_packagePropertiesHistoryService.GetPackageNames(Model.PublishOutputType));

            // Setting NewVersion may already set IsPreRelease from the parsed text; the next line
            // then sets the flag again from Model.NewVersion, false when there is none.
            NewVersion = Model.NewVersion?.ToString();
            IsPreRelease = Model.NewVersion?.IsPrerelease ?? false;

            Title = SideBarTitle = strings.PublishWizard_PackagePropertiesPage_Caption;
            SideBarDescription = Description = null;
        }

        public string Error => null;

        string System.ComponentModel.IDataErrorInfo.this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case nameof(NewVersion):
                        return Validator.GetVersionValidationError(NewVersion);
                    case nameof(PackageName):
                        var validationResult = NugetNameValidationRules.GetNameValidationErrors(PackageName);
                        // A valid name yields null, meaning no error; otherwise the result's
                        // ToString gives the message.
                        return validationResult.IsValid ? null : validationResult.ToString();
                    default:
                        return null;
                }
            }
        }

        public bool IsPreRelease
        {
            get
            {
                return _isPreRelease;
            }
            set
            {
                if (SetIfChanged(value, ref _isPreRelease))
                {
                    UpdateVersion();
                }
            }
        }

        public string LatestVersion => Model.CurrentVersion?.ToString();

        public bool NewVersionIsReadOnly => PublishContext.UiSettings.VersionIsReadOnly;

        public string NewVersion
        {
            get
            {
                return _newVersion;
            }
            set
            {
                if (SetIfChanged(value, ref _newVersion))
                {
                    // Parses the text into the model and syncs the pre-release flag; text that
                    // does not parse leaves the model unchanged and is reported by the indexer and
                    // IsValid.
                    UpdateNewVersion(_newVersion);
                    OnPropertyChanged(nameof(IsValid));
                }
            }
        }

        public string PackageName
        {
            get
            {
                return _packageName;
            }
            set
            {
                if (SetIfChanged(value, ref _packageName))
                {
                    PublishContext.Model.PackageName = value;
                    OnPropertyChanged(nameof(IsValid));
                }
            }
        }

        public ObservableCollection<string> PackageNameHistory { get; }

        public string ReleaseNotes
        {
            get
            {
                return Model.ReleaseNotes;
            }
            set
            {
                // The notes are not stored here; both accessors work on the model directly.
                if (Model.ReleaseNotes == value)
                {
                    return;
                }
                // No need to trigger ViewModel - Model sync, since the Editor already syncs Document text with Model.
                Model.ReleaseNotes = value;
            }
        }

        public bool IsNameValid => NugetNameValidationRules.GetNameValidationErrors(PackageName).IsValid;

        /// <summary>
        /// Recomputed on each read; the version text and the name must both pass.
        /// </summary>
        public override bool IsValid => Validator.GetVersionValidationError(NewVersion) == null && IsNameValid;

        public bool IsTemplate { get; set; }

        public string PackageNameLabel => strings.PublishWindow_PublishPackageName;

        public string PackageVersionLabel => strings.PublishWindow_VersionHeader;

        /// <summary>
        /// Clears the stored names for this output type and the shown list together, so the two
        /// stay in step.
        /// </summary>
        public override void ClearHistory()
        {
            _packagePropertiesHistoryService.ClearPackageNames(Model.PublishOutputType);
            PackageNameHistory.Clear();
        }

        public override void Save()
        {
            // Only the name is remembered; version and notes stay in the model.
            _packagePropertiesHistoryService.AddPackageName(PackageName, Model.PublishOutputType);
        }

        private void UpdateNewVersion(string versionString)
        {
            if (ProjectVersion.TryParse(versionString, out var projectVersion))
            {
                Model.NewVersion = projectVersion;
                IsPreRelease = projectVersion.IsPrerelease;
            }
        }

        /// <summary>
        /// Runs when the pre-release flag changes. If the flag differs from the kept version's
        /// flag, or nothing is kept yet (a bool never equals null), the current model version is
        /// kept first. The model then gets a version that ProjectVersion.SetIsPrerelease builds
        /// from the parsed text, the flag and that kept version, and its text is written back to
        /// NewVersion.
        /// </summary>
        private void UpdateVersion()
        {
            if (ProjectVersion.TryParse(NewVersion, out var projectVersion))
            {
                if (IsPreRelease != _oldVersion?.IsPrerelease)
                {
                    _oldVersion = Model.NewVersion;
                }

                Model.NewVersion = ProjectVersion.SetIsPrerelease(projectVersion, IsPreRelease, _oldVersion);
                NewVersion = Model.NewVersion.ToString();
            }
        }

        private readonly IPackagePropertiesHistoryService _packagePropertiesHistoryService;

        private string _packageName;
        private bool _isPreRelease;
        private string _newVersion;
        /// <summary>
        /// Model version captured before a pre-release toggle and passed to
        /// ProjectVersion.SetIsPrerelease.
        /// </summary>
        private ProjectVersion _oldVersion;
    }
}
