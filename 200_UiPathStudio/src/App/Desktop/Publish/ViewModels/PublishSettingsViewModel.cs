/*
 * Backs the publish settings form. It copies edits into the shared PublishSettings model as they
 * happen, validates them, and on confirmation records them in the publish history. The feed choice
 * comes from the feeds view model; on each of its PropertyChanged events the selected feed is
 * copied into the model, and FeedUrl and ApiKey switch between the custom feed's values and empty.
 * FeedUrl and ApiKey write through to the custom feed only while it is selected. Feed URL validity
 * comes from a registered rule through base.IsValid. Version, certificate, timestamper and name
 * checks run in the IDataErrorInfo indexer, which also maintains the flags that IsValid combines.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO.Abstractions;
using System.Linq;
using System.Security;
using System.Windows.Input;
using UiPath.NuGet;
using UiPath.Project;
using UiPath.Studio.App.Desktop.LocalizationResources;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Publish.Services;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Shared;
using UiPath.Studio.Shared.Publish.Models;

namespace UiPath.Studio.App.Desktop.Publish.ViewModels
{
    public sealed class PublishSettingsViewModel : NotifyDataErrorInfoImpl, IPublishSettingsViewModel
    {
        /// <summary>
        /// This filter set is shared by every instance for the certificate open dialog and allows
        /// .pfx and .p12 files. Its GUID argument is generated once per process.
        /// </summary>
        private static readonly PersistenceOptions[] CertificateOptions =
        {
            new(Guid.NewGuid().ToString())
            {
                FileDescription = LocalizationResources.strings.CertificateFilter_Description,
                Filters = new[] { ".pfx", ".p12" }
            }
        };

        private readonly IPublishSettingsHistoryService _publishSettingsHistoryService;
        private readonly IShortcutService _shortcutService;
        private readonly IDialogService _dialogService;
        private readonly ILocalNugetConfiguration _localNugetConfiguration;
        private readonly IPublishDirectoryFeedBrowser _directoryFeedBrowser;
        private readonly IMessageBoxService _messageBoxService;
        private readonly PublishSettings _model;
        private readonly PublishSettingsValidator _validator;

        private string _feedUrl;
        private string _packageName;
        private string _apiKey;
        private ProjectVersion _oldVersion;
        private string _newVersion;
        private bool _isPrerelease;
        private string _certificatePath;
        private SecureString _certificatePassword;
        private string _timestamper;
        /// <summary>
        /// These two flags start true so IsValid is not blocked before the indexer has been queried
        /// for those properties.
        /// </summary>
        private bool _isCertificateValid = true;
        private bool _isTimestamperValid = true;
        private bool _isCertificatePasswordRequired;
        /// <summary>
        /// Guards Dispose so the password and shortcut are released only once.
        /// </summary>
        private bool _isDisposed;

        public PublishSettingsViewModel(PublishSettings model,
            IPublishFeedsViewModel publishFeedsViewModel,
            IPublishSettingsHistoryService publishSettingsHistoryService,
            FeedUrlValidationRule.Factory feedUrlValidationRuleFactory,
            IShortcutService shortcutService,
            IFileSystem fileSystem,
            ICommandFactory commandFactory,
            IDialogService dialogService,
            IPublishDirectoryFeedBrowser directoryFeedBrowser,
            IMessageBoxService messageBoxService,
            ILocalNugetConfiguration localNugetConfiguration)
        {
            _model = model;
            _publishSettingsHistoryService = publishSettingsHistoryService;
            _shortcutService = shortcutService;
            _dialogService = dialogService;
            _validator = new PublishSettingsValidator(fileSystem);
            _directoryFeedBrowser = directoryFeedBrowser;
            _messageBoxService = messageBoxService;
            _localNugetConfiguration = localNugetConfiguration;
            FeedsViewModel = publishFeedsViewModel;
            // Subscribed before SetupFeeds so the selection made inside Update reaches the
            // handler, which sets the model's FeedModel, FeedUrl and ApiKey.
            FeedsViewModel.PropertyChanged += FeedsViewModel_PropertyChanged;

            SetupFeeds();

            // Property setters are used instead of fields so the values flow into the model.
            // NewVersion's setter also parses the text and sets IsPrerelease.
            CertificatePath = _publishSettingsHistoryService.LastCertificatePath;
            PackageName = model.PackageName;
            NewVersion = model.NewVersion?.ToString();
            // This only changes IsPrerelease when the version is null (leaving it false) or the
            // parse above failed. Otherwise setting NewVersion has already set the flag.
            IsPrerelease = model.NewVersion?.IsPrerelease ?? false;
            PackageNameHistory =
                new(_publishSettingsHistoryService.GetPackageNames(PublishOutputType));

            ClearHistoryCommand = commandFactory.CreateCommand(ExecuteClearHistory);
            BrowseFolderCommand = commandFactory.CreateCommand(ExecuteBrowseFolder);
            BrowseCertificateCommand = commandFactory.CreateCommand(ExecuteBrowseCertificate);

            RegisterShortcuts();

            // Any change in errors, including those from the feed URL rule, re-announces the
            // combined IsValid.
            ErrorsChanged += (_, _) => OnPropertyChanged(nameof(IsValid));

            // Registered last, once the feeds have been set up and FeedUrl and IsCustomSelected
            // hold their first values.
            AddFeedUrlValidationRule(feedUrlValidationRuleFactory);
        }

        private PublishOutputType PublishOutputType => _model.PublishOutputType;

        private static KeyGesture RemovePublishHistory { get; } = new(System.Windows.Input.Key.W, System.Windows.Input.ModifierKeys.Control);
        private FeedModel CustomFeed => FeedsViewModel.CustomFeed;
        public PublishTarget? PublishTarget => FeedsViewModel.SelectedFeed?.PublishTarget;
        public string SelectedFeedUrl => FeedsViewModel.SelectedFeed?.FeedUrl;

        /// <summary>
        /// IsValid stays false while the chosen certificate needs a password that has not been
        /// entered. CheckPasswordRequired clears that flag once a non-empty password exists.
        /// </summary>
        public override bool IsValid => _validator.GetVersionValidationError(NewVersion) == null &&
                                        IsCertificateValid && IsFeedUrlValid && IsNameValid &&
                                        IsTimestamperValid &&
                                        !IsCertificatePasswordRequired;

        public bool IsCertificatePasswordRequired
        {
            get => _isCertificatePasswordRequired;

            set
            {
                // Re-raising CertificatePassword and CertificatePath makes bound views query the
                // indexer again, so both fields show or drop the password error together.
                if(SetIfChanged(value, ref _isCertificatePasswordRequired))
                {
                    OnPropertyChanged(nameof(CertificatePassword));
                    OnPropertyChanged(nameof(CertificatePath));
                    OnPropertyChanged(nameof(IsValid));
                }
            }
        }

        /// <summary>
        /// Only the feed URL rule is registered with the base class, so this reflects only that
        /// rule.
        /// </summary>
        public bool IsFeedUrlValid => base.IsValid;

        public bool IsCertificateValid
        {
            get => _isCertificateValid;

            set
            {
                if(SetIfChanged(value, ref _isCertificateValid))
                {
                    OnPropertyChanged(nameof(IsCertificateValid));
                    OnPropertyChanged(nameof(IsValid));
                }
            }
        }

        public IPublishFeedsViewModel FeedsViewModel { get; }

        public bool IsTimestamperValid
        {
            get => _isTimestamperValid;

            set
            {
                if(SetIfChanged(value, ref _isTimestamperValid))
                {
                    OnPropertyChanged(nameof(IsTimestamperValid));
                    OnPropertyChanged(nameof(IsValid));
                }
            }
        }

        public ObservableCollection<string> PackageNameHistory { get; private set; }

        public IReadOnlyCollection<PublishUriEntry> FeedUrlHistory { get; private set; }

        /// <summary>
        /// This is a local copy of the feeds view model's flag, kept so
        /// FeedsViewModel_PropertyChanged can detect a switch. It is announced manually there.
        /// </summary>
        public bool IsCustomSelected { get; private set; }

        public string NewVersion
        {
            get => _newVersion;

            set
            {
                // UpdateNewVersion may set IsPrerelease, whose setter can rewrite NewVersion. A
                // re-entrant assignment with the same text stops at SetIfChanged.
                if(SetIfChanged(value, ref _newVersion))
                {
                    UpdateNewVersion(_newVersion);
                    OnPropertyChanged(nameof(IsValid));
                }
            }
        }

        public string PackageName
        {
            get => _packageName;

            set
            {
                if(SetIfChanged(value, ref _packageName))
                {
                    _model.PackageName = value;
                    OnPropertyChanged(nameof(IsValid));
                }
            }
        }

        public string FeedUrl
        {
            get => _feedUrl;

            set
            {
                // While a non-custom feed is selected, the typed URL stays local and the custom
                // feed is untouched. For the custom feed, the API key is also refreshed from
                // history for the new URL.
                if(SetIfChanged(value, ref _feedUrl) && IsCustomSelected)
                {
                    CustomFeed.FeedUrl = value;
                    UpdateApiKey();
                }
            }
        }

        public string CertificatePath
        {
            get => _certificatePath;

            set
            {
                if(SetIfChanged(value, ref _certificatePath))
                {
                    _model.CertificateInfo.CertificatePath = value;
                    // IsCertificatePasswordEnabled is derived from the path, so it is re-announced
                    // here.
                    OnPropertyChanged(nameof(IsCertificatePasswordEnabled));
                }
            }
        }

        public SecureString CertificatePassword
        {
            get => _certificatePassword;

            set
            {
                if(SetIfChanged(value, ref _certificatePassword))
                {
                    _model.CertificateInfo.CertificatePassword = value;
                    OnPropertyChanged(nameof(CertificatePassword));
                    OnPropertyChanged(nameof(IsValid));
                }
            }
        }

        public bool IsCertificatePasswordEnabled => !string.IsNullOrEmpty(CertificatePath);

        public string Timestamper
        {
            get => _timestamper;

            set
            {
                if(SetIfChanged(value, ref _timestamper))
                {
                    _model.CertificateInfo.Timestamper = value;
                    OnPropertyChanged(nameof(IsValid));
                }
            }
        }

        public string ApiKey
        {
            get => _apiKey;

            set
            {
                // Like FeedUrl, the key is written to the custom feed only while it is selected.
                if(SetIfChanged(value, ref _apiKey) && IsCustomSelected)
                {
                    CustomFeed.ApiKey = value;
                }
            }
        }

        public bool IsPrerelease
        {
            get => _isPrerelease;

            set
            {
                // Toggling the flag rebuilds the version text through UpdateVersion.
                if (SetIfChanged(value, ref _isPrerelease))
                {
                    UpdateVersion();
                }
            }
        }

        public bool IsNameValid
        {
            get
            {
                // Computed on every read, using the same NuGet naming rules as the indexer's
                // PackageName case.
                var validationResult = NugetNameValidationRules.GetNameValidationErrors(PackageName, LocalizationResources.strings.PublishWindow_PublishPackageName);

                return validationResult.IsValid;
            }
        }

        public string ReleaseNotes
        {
            get => _model.ReleaseNotes;

            set
            {
                // No change notification is raised; the value goes straight to the model.
                if (_model.ReleaseNotes == value)
                {
                    return;
                }

                _model.ReleaseNotes = value;
            }
        }

        public string LatestVersion => _model.CurrentVersion?.ToString();

        public ICommand ClearHistoryCommand { get; }

        public ICommand BrowseFolderCommand { get; }

        public ICommand BrowseCertificateCommand { get; }

        private void SetupFeeds()
        {
            // When the model gives no value, both local and custom feeds are allowed.
            FeedsViewModel.Update(_model?.PredefinedFeedModels, PublishOutputType,
                _model?.AllowLocalFeed ?? true, _model?.AllowCustomFeed ?? true);

            FeedUrlHistory = _publishSettingsHistoryService.GetCustomPublishLocations(PublishOutputType);
        }

        /// <summary>
        /// Acts only when the current text parses. _oldVersion is refreshed from the model whenever
        /// the prerelease flag differs from its own; it starts null, so the first toggle always
        /// captures it. It is then passed with the parsed version to
        /// ProjectVersion.SetIsPrerelease, and the result becomes the model's version and is
        /// written back to NewVersion.
        /// </summary>
        private void UpdateVersion()
        {
            if(ProjectVersion.TryParse(NewVersion, out var validationResult))
            {
                if(IsPrerelease != _oldVersion?.IsPrerelease)
                {
                    _oldVersion = _model.NewVersion;
                }

                _model.NewVersion = ProjectVersion.SetIsPrerelease(validationResult, IsPrerelease, _oldVersion);
                NewVersion = _model.NewVersion.ToString();
            }
        }

        private void UpdateApiKey()
        {
            // The match ignores case, so a stored entry for \\server\Feed restores its key when
            // \\SERVER\feed is typed.
            PublishUriEntry customEntry = _publishSettingsHistoryService.GetCustomPublishLocations(PublishOutputType)
                .FirstOrDefault(item => item.PublishUri.Equals(CustomFeed.FeedUrl, StringComparison.CurrentCultureIgnoreCase));

            if(customEntry is not null)
            {
                ApiKey = customEntry.ApiKey;
                return;
            }

            // Without a history match, the key is cleared only when the feed URL rule currently
            // reports no errors. Otherwise the previous key is kept.
            if(IsFeedUrlValid)
            {
                ApiKey = string.Empty;
            }
        }

        private void RegisterShortcuts()
        {
            // Ctrl+W runs ClearHistoryCommand; Dispose unregisters it.
            _shortcutService.RegisterCommand(nameof(RemovePublishHistory), ClearHistoryCommand, RemovePublishHistory);
        }

        /// <summary>
        /// Returns false when publishing should not proceed: a certificate or password error, or
        /// the user declining to publish unsigned while signing is enforced. History is saved only
        /// on the true path.
        /// </summary>
        public bool ConfirmPublish()
        {
            // Whitespace around the path is removed from the model before the checks below read
            // it.
            _model.CertificateInfo.CertificatePath = _model.CertificateInfo.CertificatePath?.Trim();

            var certificateValidationMessage = _validator.GetCertificateValidationError(CertificatePath, CertificatePassword)?.Trim();

            if (!string.IsNullOrEmpty(certificateValidationMessage))
            {
                _messageBoxService.ShowError(certificateValidationMessage);
                // Re-raising CertificatePath makes the view query the indexer again so the field
                // shows its error.
                OnPropertyChanged(nameof(CertificatePath));
                return false;
            }

            // The question is asked only when the path, subject name and fingerprint are all empty
            // and signing is enforced. A dismissed dialog (null) counts as No.
            if (string.IsNullOrEmpty(_model.CertificateInfo.CertificatePath) &&
                string.IsNullOrEmpty(_model.CertificateInfo.CertificateSubjectName) &&
                string.IsNullOrEmpty(_model.CertificateInfo.CertificateFingerprint) &&
                _localNugetConfiguration.IsPackageSigningEnforced() &&
                !_messageBoxService.ShowQuestion(strings.PublishWindow_NoCertificate_Confirmation).GetValueOrDefault())
            {
                return false;
            }

            Save();
            return true;
        }

        /// <summary>
        /// Only a custom feed is added to the custom locations history. Every confirmed publish
        /// records the target, package name and certificate path for this output type.
        /// </summary>
        private void Save()
        {
            if(IsCustomSelected)
            {
                SaveCustomLocation();
            }

            _publishSettingsHistoryService.SetLastUsedPublishTarget(_model.FeedModel, PublishOutputType);
            _publishSettingsHistoryService.AddPackageName(PackageName, PublishOutputType);
            _publishSettingsHistoryService.LastCertificatePath = _certificatePath;
        }

        private void SaveCustomLocation()
        {
            // Trimmed in place. When custom is selected, this is the same instance as the model's
            // FeedModel, so the publish and the history entry get the same values.
            CustomFeed.FeedUrl = CustomFeed.FeedUrl?.Trim();
            CustomFeed.ApiKey = CustomFeed.ApiKey?.Trim();
            _publishSettingsHistoryService.AddPublishCustomLocation(new PublishUriEntry(CustomFeed.FeedUrl,
                CustomFeed.ApiKey), PublishOutputType);
        }

        private void ExecuteBrowseFolder()
        {
            var feed = _directoryFeedBrowser.GetFeed(_feedUrl, _publishSettingsHistoryService.LastPublishBrowseInitialFolder);

            // Picking the current folder again changes nothing, including the remembered browse
            // folder.
            if(feed is not null && FeedUrl != feed)
            {
                FeedUrl = feed;
                _publishSettingsHistoryService.LastPublishBrowseInitialFolder = feed;
            }
        }

        private void ExecuteBrowseCertificate()
        {
            // Falls back to the last remembered certificate path when the field is empty.
            string initialDirectory = string.IsNullOrEmpty(CertificatePath) ? _publishSettingsHistoryService.LastCertificatePath : CertificatePath;

            if(_dialogService.ShowOpenDialog(null, CertificateOptions, out _, out string[] files,
                   initialDirectory).GetValueOrDefault())
            {
                // Only the first selected file is used.
                CertificatePath = files.FirstOrDefault();
            }
        }

        private void ExecuteClearHistory()
        {
            // Clear the api key & feed url, because the one stored in the history has also been removed (matching feedUrl)
            ApiKey = string.Empty;
            // When custom is selected, setting FeedUrl also runs UpdateApiKey against the history,
            // which is cleared only afterwards.
            FeedUrl = string.Empty;

            _publishSettingsHistoryService.ClearPublishCustomLocations(PublishOutputType);
            // The list is re-read from the service rather than set to empty. The private setter
            // raises no notification, hence the explicit call.
            FeedUrlHistory = _publishSettingsHistoryService.GetCustomPublishLocations(PublishOutputType);
            OnPropertyChanged(nameof(FeedUrlHistory));

            _publishSettingsHistoryService.ClearPackageNames(PublishOutputType);
            // Cleared in place so views bound to the collection update without it being replaced.
            PackageNameHistory.Clear();
        }

        /// <summary>
        /// No object-level error is reported; errors are per property.
        /// </summary>
        public string Error => null;

        /// <summary>
        /// Besides returning the message, this updates IsCertificateValid, IsTimestamperValid and
        /// IsCertificatePasswordRequired. Those parts of IsValid therefore change only when the
        /// view asks about the matching property.
        /// </summary>
        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                switch(columnName)
                {
                    case nameof(NewVersion):
                        return _validator.GetVersionValidationError(NewVersion);
                    case nameof(CertificatePath):
                        var certificateValidationMessage = _validator.GetCertificatePathValidationError(CertificatePath);
                        IsCertificateValid = string.IsNullOrEmpty(certificateValidationMessage);
                        // A password-required message takes precedence over the path error.
                        // CheckPasswordRequired reads IsCertificateValid, which is why that flag
                        // is set on the line above.
                        return CheckPasswordRequired(out var passwordValidationMessage) ? passwordValidationMessage : certificateValidationMessage;
                    case nameof(CertificatePassword):
                        if(CheckPasswordRequired(out var localPasswordValidationMessage))
                        {
                            return localPasswordValidationMessage;
                        }

                        break;
                    case nameof(Timestamper):
                        var timestamperUrlValidationResult = _validator.GetTimestamperUrlValidationError(Timestamper);
                        IsTimestamperValid = string.IsNullOrEmpty(timestamperUrlValidationResult);
                        return timestamperUrlValidationResult;
                    case nameof(PackageName):
                        var validationResult = NugetNameValidationRules.GetNameValidationErrors(PackageName, LocalizationResources.strings.PublishWindow_PublishPackageName);
                        
                        if (!validationResult.IsValid)
                        {
                            // The validation result's text is used as the message.
                            return validationResult.ToString();
                        }
                        break;
                }

                return null;
            }
        }

        /// <summary>
        /// Probes the certificate only when the path is valid and non-empty and no password has
        /// been typed. Example: with a valid path and an empty password, if the validator returns a
        /// message and sets isPasswordRequired, the flag becomes true and the method returns true.
        /// Every other case resets the flag and returns false, even if validationResult holds a
        /// message.
        /// </summary>
        private bool CheckPasswordRequired(out string validationResult)
        {
            validationResult = null;
            bool isPasswordRequired = default;

            if(IsCertificateValid && !string.IsNullOrEmpty(CertificatePath) && (CertificatePassword is null || CertificatePassword.Length == 0))
            {
                validationResult = _validator.ValidateCertificate(CertificatePath, CertificatePassword, ref isPasswordRequired);

                if(!string.IsNullOrEmpty(validationResult) && isPasswordRequired)
                {
                    IsCertificatePasswordRequired = true;
                    return true;
                }
            }

            IsCertificatePasswordRequired = false;
            return false;
        }

        /// <summary>
        /// Unparseable text leaves the model's version and the prerelease flag unchanged, while
        /// IsValid reports the version error.
        /// </summary>
        private void UpdateNewVersion(string versionString)
        {
            if(ProjectVersion.TryParse(versionString, out var validationResult))
            {
                _model.NewVersion = validationResult;
                IsPrerelease = validationResult.IsPrerelease;
            }
        }

        /// <summary>
        /// Runs for any property change on the feeds view model. The model's feed is refreshed each
        /// time, but FeedUrl and ApiKey change only when switching into or out of the custom feed.
        /// </summary>
        private void FeedsViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _model.FeedModel = FeedsViewModel.SelectedFeed;

            if(IsCustomSelected != FeedsViewModel.IsCustomSelected)
            {
                IsCustomSelected = FeedsViewModel.IsCustomSelected;

                // IsCustomSelected is updated first. On leaving custom, the blanking setters then
                // skip the custom feed, which keeps its values for when it is chosen again.
                FeedUrl = IsCustomSelected ? CustomFeed?.FeedUrl : string.Empty;
                ApiKey = IsCustomSelected ? CustomFeed?.ApiKey : string.Empty;

                OnPropertyChanged(nameof(IsCustomSelected));
                OnPropertyChanged(nameof(IsValid));
            }
        }

        public void Dispose()
        {
            if(_isDisposed)
            {
                return;
            }

            // The password SecureString is disposed here together with the shortcut registration.
            _certificatePassword?.Dispose();
            _shortcutService.UnregisterCommand(ClearHistoryCommand);

            _isDisposed = true;
        }

        /// <summary>
        /// Supplies the values the feed URL rule reads, matching the two property names it was set
        /// up with.
        /// </summary>
        protected override Dictionary<string, object> GetPropertiesValues() => new Dictionary<string, object>
        {
            { nameof(FeedUrl), FeedUrl },
            { nameof(IsCustomSelected), IsCustomSelected }
        };

        private void AddFeedUrlValidationRule(FeedUrlValidationRule.Factory feedUrlValidationRuleFactory)
        {
            var rule =
                feedUrlValidationRuleFactory.Invoke(_validator).WithArguments(nameof(FeedUrl), nameof(IsCustomSelected));

            AddRule(rule, new List<string> { nameof(FeedUrl), nameof(IsCustomSelected) }, new List<string>{ nameof(FeedUrl) });
            // Validated once at construction so the feed URL state is known before any edit.
            Validate(nameof(FeedUrl));
        }
    }
}
