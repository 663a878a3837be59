namespace UiPath.Studio.Contracts.Publish
{
    /// <summary>What a publish was asked for: the kind of package and the feed it goes to.</summary>
    public interface IPublishSettings
    {
        PublishOutputType PublishOutputType { get; }

        FeedModel FeedModel { get; }

        string PackageName { get; }

        UiPath.Project.ProjectVersion NewVersion { get; }

        string PackageDescription { get; set; }

        /// <summary>The address of the package's icon; null for none.</summary>
        System.Uri PackageIconUrl { get; }
    }
}
