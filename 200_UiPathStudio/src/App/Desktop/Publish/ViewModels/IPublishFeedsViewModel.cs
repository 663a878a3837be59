using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using UiPath.Studio.Contracts.Publish;

namespace UiPath.Studio.App.Desktop.Publish.ViewModels
{
    /// <summary>
    /// The feeds offered to a publish and the one selected.
    /// </summary>
    public interface IPublishFeedsViewModel : INotifyPropertyChanged
    {
        ObservableCollection<FeedModel> Feeds { get; }

        FeedModel SelectedFeed { get; set; }

        FeedModel CustomFeed { get; }

        FeedModel LocalFeed { get; }

        bool IsCustomSelected { get; }

        bool IsLocalSelected { get; }

        void Update(IReadOnlyCollection<FeedModel> feeds, PublishOutputType publishOutputType, bool allowLocalFeed, bool allowCustomFeed);
    }
}
