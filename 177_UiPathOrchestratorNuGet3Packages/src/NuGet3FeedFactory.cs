using System;

using UiPath.Orchestrator.NuGet3.Protocol;
using UiPath.Orchestrator.NuGet3.Server;
using UiPath.Orchestrator.Packages;

namespace UiPath.Orchestrator.NuGet3.Packages
{
    /// <summary>
    /// Makes a feed over the NuGet v3 client of its kind: the internal client over this server's
    /// stores for an internal feed.
    /// </summary>
    public sealed class NuGet3FeedFactory : IFeedFactory
    {
        private readonly InternalNuGetClientFactory _internalClients;

        public NuGet3FeedFactory(InternalNuGetClientFactory internalClients)
        {
            _internalClients = internalClients;
        }

        public IFeed Create(FeedInfo feedInfo)
        {
            if (feedInfo is InternalFeedInfo internalFeed)
            {
                return new NuGet3Feed(feedInfo, _internalClients.Create(internalFeed));
            }

            throw new NotSupportedException($"Feeds of kind {feedInfo?.GetType().Name} are not served by NuGet v3 clients");
        }

        private sealed class NuGet3Feed : IFeed
        {
            public NuGet3Feed(FeedInfo feedInfo, INuGetClient client)
            {
                FeedInfo = feedInfo;
                Client = client;
                Packages = new NuGet3ClientWrapper(client);
            }

            public FeedInfo FeedInfo { get; }

            public INuGetClient Client { get; }

            public IPackageClient Packages { get; }
        }
    }
}
