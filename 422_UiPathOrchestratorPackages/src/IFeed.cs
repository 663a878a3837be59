namespace UiPath.Orchestrator.Packages
{
    public interface IFeed
    {
        FeedInfo FeedInfo { get; }

        IPackageClient Packages { get; }
    }
}
