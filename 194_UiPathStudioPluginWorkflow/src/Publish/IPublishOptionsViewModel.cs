/*
 * Publish page for the feed target: API key, feed URL with its history, whether a custom feed is
 * selected, an activities root category with its defaults, and whether XAML definitions are
 * packaged.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UiPath.Studio.Shared.Publish.Models;

namespace UiPath.Studio.Plugin.Workflow.Publish
{
    internal interface IPublishOptionsViewModel : IBasePublishWizardPageViewModel
    {
        string ApiKey { get; set; }

        string FeedUrl { get; set; }

        ObservableCollection<PublishUriEntry> FeedUrlHistory { get; }

        bool IsCustomSelected { get; }

        string ActivitiesRootCategory { get; set; }

        IList<string> DefaultActivitiesRootCategories { get; }

        bool PackageXamlDefinitions { get; set; }
    }
}
