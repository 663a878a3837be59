using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.Publish.ViewModels;
using UiPath.Studio.App.Publish.Services;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Plugin.Workflow.Project.Settings;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;
using UiPath.Studio.Shared.Publish.Models;
using DesktopStrings = UiPath.Studio.App.Desktop.LocalizationResources.strings;

namespace UiPath.Studio.Plugin.Workflow.Publish
{
    /// <summary>
    /// Wizard page for where the package goes: the feed chosen among the offered ones, the address
    /// and API key of the custom feed with the custom feeds used before, and, for libraries, the
    /// activities root category and whether the sources are packaged. Every edit is written straight
    /// into the model; Save records the custom feed and the target in history.
    /// </summary>
    internal class PublishOptionsViewModel : BasePublishWizardPageViewModel, IPublishOptionsViewModel
    {
        private readonly IPublishSettingsHistoryService _publishSettingsHistoryService;

        private string _feedUrl;
        private string _apiKey;
        private string _activitiesRootCategory;
        private bool _packageXamlDefinitions;

        public PublishOptionsViewModel(IPublishContext publishContext,
            ICommand clearHistoryCommand,
            ICommandFactory commandFactory,
            IShortcutService shortcutService,
            IPublishSettingsHistoryService publishSettingsHistoryService,
            IPublishFeedsViewModel feedsViewModel,
            FeedUrlValidationRule.Factory feedUrlValidationRuleFactory)
            : base(publishContext, clearHistoryCommand, commandFactory, shortcutService)
        {
            _publishSettingsHistoryService = publishSettingsHistoryService;

            FeedsViewModel = feedsViewModel;
            // Subscribed before the feeds are filled, so the first selection already reaches the
            // model and the custom feed fields.
            FeedsViewModel.PropertyChanged += FeedsViewModel_PropertyChanged;
            FeedsViewModel.Update(Model.PredefinedFeedModels, PublishOutputType, Model.AllowLocalFeed, Model.AllowCustomFeed);

            FeedUrlHistory = new ObservableCollection<PublishUriEntry>(
                _publishSettingsHistoryService.GetCustomPublishLocations(PublishOutputType) ?? Enumerable.Empty<PublishUriEntry>());

            // The library's own defaults; a project that never saved them gets the provider's
            // defaults (sources included, no categories).
            var librarySettings = (PublishContext.Project as WorkflowProjectModel)?.Settings
                .GetValue<LibraryProjectSettings>(LibraryProjectSettingsProvider.LibraryProjectSettingsKey) ?? new LibraryProjectSettings();
            DefaultActivitiesRootCategories = librarySettings.DefaultActivitiesRootCategories ?? new List<string>();
            ActivitiesRootCategory = DefaultActivitiesRootCategories.FirstOrDefault();
            PackageXamlDefinitions = librarySettings.IncludeSourcesByDefault;

            // The tutorial finds this page by its side-bar title (the page's automation id).
            Title = SideBarTitle = DesktopStrings.PublishWizard_PublishOptionsPage_Caption;
            SideBarDescription = Description = null;

            // The feed address check is the page's only rule, so its errors decide IsValid.
            ErrorsChanged += (_, _) => OnPropertyChanged(nameof(IsValid));

            // The rule reads both values, so switching the target revalidates the address while
            // only FeedUrl carries the error.
            var rule = feedUrlValidationRuleFactory.Invoke(Validator).WithArguments(nameof(FeedUrl), nameof(IsCustomSelected));
            AddRule(rule, new List<string> { nameof(FeedUrl), nameof(IsCustomSelected) }, new List<string> { nameof(FeedUrl) });
            Validate(nameof(FeedUrl));
        }

        public IPublishFeedsViewModel FeedsViewModel { get; }

        public ObservableCollection<PublishUriEntry> FeedUrlHistory { get; }

        public bool IsCustomSelected { get; private set; }

        public IList<string> DefaultActivitiesRootCategories { get; }

        private PublishOutputType PublishOutputType => Model.PublishOutputType;

        private FeedModel CustomFeed => FeedsViewModel.CustomFeed;

        public string FeedUrl
        {
            get => _feedUrl;
            set
            {
                // Only the custom feed takes the typed address; for the other targets it is kept
                // here only.
                if (SetIfChanged(value, ref _feedUrl) && IsCustomSelected)
                {
                    CustomFeed.FeedUrl = value;
                    UpdateApiKey();
                }
            }
        }

        public string ApiKey
        {
            get => _apiKey;
            set
            {
                if (SetIfChanged(value, ref _apiKey) && IsCustomSelected)
                {
                    CustomFeed.ApiKey = value;
                }
            }
        }

        public string ActivitiesRootCategory
        {
            get => _activitiesRootCategory;
            set
            {
                if (SetIfChanged(value, ref _activitiesRootCategory))
                {
                    Model.ActivitiesRootCategory = value;
                }
            }
        }

        public bool PackageXamlDefinitions
        {
            get => _packageXamlDefinitions;
            set
            {
                if (SetIfChanged(value, ref _packageXamlDefinitions))
                {
                    Model.PackageXamlDefinitions = value;
                }
            }
        }

        /// <summary>
        /// Empties the custom address and key first (the history entry they came from goes too),
        /// then the stored custom feeds of the output type.
        /// </summary>
        public override void ClearHistory()
        {
            ApiKey = string.Empty;
            FeedUrl = string.Empty;

            _publishSettingsHistoryService.ClearPublishCustomLocations(PublishOutputType);
            FeedUrlHistory.Clear();
        }

        /// <summary>
        /// Only a custom feed is recorded as a custom location; the chosen target is recorded for
        /// every feed.
        /// </summary>
        public override void Save()
        {
            if (IsCustomSelected)
            {
                CustomFeed.FeedUrl = CustomFeed.FeedUrl?.Trim();
                CustomFeed.ApiKey = CustomFeed.ApiKey?.Trim();
                _publishSettingsHistoryService.AddPublishCustomLocation(new PublishUriEntry(CustomFeed.FeedUrl, CustomFeed.ApiKey), PublishOutputType);
            }

            _publishSettingsHistoryService.SetLastUsedPublishTarget(Model.FeedModel, PublishOutputType);
        }

        protected override Dictionary<string, object> GetPropertiesValues() => new Dictionary<string, object>
        {
            { nameof(FeedUrl), FeedUrl },
            { nameof(IsCustomSelected), IsCustomSelected }
        };

        /// <summary>
        /// A typed address that was published to before brings back its key; an unknown valid
        /// address clears the key, so an earlier address's key is not reused.
        /// </summary>
        private void UpdateApiKey()
        {
            var customEntry = _publishSettingsHistoryService.GetCustomPublishLocations(PublishOutputType)?
                .FirstOrDefault(item => string.Equals(item.PublishUri, CustomFeed.FeedUrl, StringComparison.CurrentCultureIgnoreCase));

            if (customEntry != null)
            {
                ApiKey = customEntry.ApiKey;
                return;
            }

            if (IsValid)
            {
                ApiKey = string.Empty;
            }
        }

        private void FeedsViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Model.FeedModel = FeedsViewModel.SelectedFeed;

            if (IsCustomSelected != FeedsViewModel.IsCustomSelected)
            {
                IsCustomSelected = FeedsViewModel.IsCustomSelected;

                // Switching to the custom feed brings back its address and key; leaving it empties
                // the fields.
                FeedUrl = IsCustomSelected ? CustomFeed?.FeedUrl : string.Empty;
                ApiKey = IsCustomSelected ? CustomFeed?.ApiKey : string.Empty;

                OnPropertyChanged(nameof(IsCustomSelected));
                OnPropertyChanged(nameof(IsValid));
            }
        }
    }
}
