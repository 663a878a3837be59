using System;
using Abp.Events.Bus;
using UiPath.Orchestrator.Packages.Metadata;

namespace UiPath.Orchestrator.Packages
{
    /// <summary>
    /// Raised once a feed, its folder links and its packages' records are deleted.
    /// </summary>
    public class FeedDeletedEventData : EventData
    {
        public FeedDeletedEventData(FeedInfo feed)
        {
            Feed = feed;
        }

        public FeedInfo Feed { get; }
    }

    /// <summary>
    /// Raised when a package version has been stored in a feed.
    /// </summary>
    public class PackageUploadedEventData : EventData
    {
        public PackageUploadedEventData(FeedInfo feed, Package package)
        {
            Feed = feed;
            Package = package;
        }

        public FeedInfo Feed { get; }

        public Package Package { get; }
    }

    /// <summary>
    /// Raised when a package version's metadata has been saved.
    /// </summary>
    public class PackageChangedEventData : EventData
    {
        public PackageChangedEventData(long metadataId, int? tenantId, Guid feedId, string identifier, string version, ProjectType projectType, Package package)
        {
            MetadataId = metadataId;
            TenantId = tenantId;
            FeedId = feedId;
            Identifier = identifier;
            Version = version;
            ProjectType = projectType;
            Package = package;
        }

        public long MetadataId { get; }

        public int? TenantId { get; }

        public Guid FeedId { get; }

        public string Identifier { get; }

        public string Version { get; }

        public ProjectType ProjectType { get; }

        public Package Package { get; }
    }
}
