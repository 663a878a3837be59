/*
 * Defines per-feed search capabilities, whose default needs no local catalog search, and a
 * contract to read them asynchronously or without waiting, await detection, and be notified when
 * they change.
 */
using UiPath.Studio.App.PackageExplorer;

namespace UiPath.PackageExplorer.Core.Services.Interfaces;

public sealed record FeedSearchCapabilities(bool RequiresLocalCatalogSearch)
{
    public static FeedSearchCapabilities Default { get; } = new FeedSearchCapabilities(false);
}

public interface IFeedSearchCapabilityService
{
    Task<FeedSearchCapabilities> GetCapabilitiesAsync(IFeed feed,
                                                      CancellationToken ct = default);

    bool TryGetCapabilities(IFeed feed, out FeedSearchCapabilities capabilities);

    Task WaitForDetectionAsync();

    event EventHandler CapabilitiesChanged;
}
