using System.Collections.Generic;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Shared.Publish.Models;

namespace UiPath.Studio.App.Publish.Services
{
    /// <summary>The signing values that the publish wizard used last.</summary>
    public interface IPublishPropertiesHistoryService
    {
        string LastCertificatePath { get; set; }

        /// <summary>The timestamp server used last.</summary>
        string LastTimestamper { get; set; }

        /// <summary>The versions chosen for each object library published before.</summary>
        IEnumerable<PublishObjectLibraryEntry> GetObjectLibraryEntries();

        void AddObjectLibraryEntry(PublishObjectLibraryEntry entry);

        void ClearObjectLibraryEntries();
    }

    /// <summary>The package names that were published before, per output type.</summary>
    public interface IPackagePropertiesHistoryService
    {
        IEnumerable<string> GetPackageNames(PublishOutputType publishOutputType);

        void AddPackageName(string packageName, PublishOutputType publishOutputType);

        void ClearPackageNames(PublishOutputType publishOutputType);
    }

    /// <summary>
    /// What was chosen in earlier publishes, per kind of package; the host keeps it in the user's settings.
    /// </summary>
    public interface IPublishSettingsHistoryService : IPublishPropertiesHistoryService, IPackagePropertiesHistoryService
    {
        /// <summary>The folder that the feed folder picker opened last.</summary>
        string LastPublishBrowseInitialFolder { get; set; }

        /// <summary>The custom feeds published to, latest first.</summary>
        IReadOnlyCollection<PublishUriEntry> GetCustomPublishLocations(PublishOutputType publishOutputType);

        void AddPublishCustomLocation(PublishUriEntry entry, PublishOutputType publishOutputType);

        void ClearPublishCustomLocations(PublishOutputType publishOutputType);

        void SetLastUsedPublishTarget(FeedModel feed, PublishOutputType publishOutputType);

        /// <summary>The feed set as the default one of the output type (by settings or policy); null when none is.</summary>
        PublishUriEntry GetPredefinedCustomPublishLocation(PublishOutputType publishOutputType);

        void SetPredefinedCustomPublishLocation(PublishUriEntry entry, PublishOutputType publishOutputType);
    }
}
