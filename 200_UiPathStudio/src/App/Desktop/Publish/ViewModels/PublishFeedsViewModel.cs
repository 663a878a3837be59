/*
 * Holds the list of publish feeds offered to the user and tracks which one is selected. Update
 * rebuilds the list from the predefined feeds and appends a Local entry (for libraries, when
 * allowed) and a Custom entry (when allowed). It then asks the recommendation service to pick the
 * selection from the full list. The Local and Custom entries are new objects on each Update, and
 * IsLocalSelected and IsCustomSelected compare SelectedFeed against those instances by reference.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UiPath.Shared.Extensions;
using UiPath.Studio.App.Desktop.Publish.Services;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Shared.Publish.Models;

namespace UiPath.Studio.App.Desktop.Publish.ViewModels
{
    public sealed class PublishFeedsViewModel : NotifyPropertyChangedImpl, IPublishFeedsViewModel
    {
        private readonly IFeedRecommendationService _feedRecommendationService;
        private FeedModel _selectedFeed;
        private FeedModel _customFeed;
        private FeedModel _localFeed;

        public PublishFeedsViewModel(IFeedRecommendationService feedRecommendationService)
        {
            _feedRecommendationService = feedRecommendationService;
        }

        public ObservableCollection<FeedModel> Feeds { get; } = new();

        public FeedModel SelectedFeed
        {
            get => _selectedFeed;
            set => SetIfChanged(value, ref _selectedFeed);
        }

        public FeedModel CustomFeed
        {
            get => _customFeed;
            private set => SetIfChanged(value, ref _customFeed);
        }

        public FeedModel LocalFeed
        {
            get => _localFeed;
            private set => SetIfChanged(value, ref _localFeed);
        }

        /// <summary>
        /// This is a reference comparison, so it is true when both are null, such as when no custom
        /// feed was ever created and nothing is selected. No change notification exists for it;
        /// listeners re-read it on any PropertyChanged, as PublishSettingsViewModel does.
        /// </summary>
        public bool IsCustomSelected => CustomFeed == SelectedFeed;

        public bool IsLocalSelected => LocalFeed == SelectedFeed;

        public void Update(IReadOnlyCollection<FeedModel> feeds, PublishOutputType publishOutputType, bool allowLocalFeed, bool allowCustomFeed)
        {
            // Clearing first keeps repeated Update calls from piling up entries. A null feeds
            // collection leaves only the Local and Custom entries.
            Feeds.Clear();
            feeds?.ForEach(o=> Feeds.Add(o));

            // The Local entry is added only for library output, even when allowLocalFeed is true.
            if (publishOutputType == PublishOutputType.Library && allowLocalFeed)
            {
                // Assigned through the property, so a LocalFeed change notification is raised here,
                // like CustomFeed.
                LocalFeed = CreateLocalFeed(publishOutputType);
                Feeds.Add(LocalFeed);
            }

            if (allowCustomFeed)
            {
                CustomFeed = CreateCustomFeed(publishOutputType);
                Feeds.Add(CustomFeed);
            }

            // Selection is made last so the service can choose the Local or Custom entry too, and
            // so the SelectedFeed notification fires only once the list is complete.
            SelectedFeed = _feedRecommendationService.GetFeed(Feeds, publishOutputType);
        }

        private FeedModel CreateLocalFeed(PublishOutputType publishOutputType)
        {
            // The local feed takes its URL and key from the service's predefined location for this
            // output type. Both stay null when the service returns none.
            PublishUriEntry predefinedLocation = _feedRecommendationService.GetPredefinedCustomFeedUri(publishOutputType);
            return new FeedModel
            {
                Name = UiPath.Studio.Contracts.LocalizationResources.strings.PublishTarget_Local,
                FeedUrl = predefinedLocation?.PublishUri,
                ApiKey = predefinedLocation?.ApiKey,
                PublishMethod = Models.NuGetFeed.PackagePublishMethod.Local,
                PublishTarget = Contracts.Publish.PublishTarget.Local
            };
        }

        /// <summary>
        /// The custom feed is prefilled from the service's stored custom URI. It also uses the
        /// Local publish method and differs from the local feed only in name, URI source and
        /// PublishTarget.
        /// </summary>
        private FeedModel CreateCustomFeed(PublishOutputType publishOutputType)
        {
            PublishUriEntry customPublish = _feedRecommendationService.GetCustomFeedUri(publishOutputType);
            return new FeedModel
            {
                Name = UiPath.Studio.Contracts.LocalizationResources.strings.PublishTarget_Custom,
                FeedUrl = customPublish?.PublishUri,
                ApiKey = customPublish?.ApiKey,
                PublishMethod = Models.NuGetFeed.PackagePublishMethod.Local,
                PublishTarget = Contracts.Publish.PublishTarget.Custom
            };
        }
    }
}
