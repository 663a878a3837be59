/*
 * Builds the NuGet package sources for a command. These are three fixed public feeds, the local
 * Visual Studio offline folder when it exists, and then the NuGet-purpose feeds reported by the
 * Orchestrator client. Orchestrator feeds are fetched only when an Orchestrator URL is set. A
 * fetch failure is traced and turns into null results, so the command goes on with the public and
 * local sources. Each Orchestrator source gets a credential callback that returns the connection's
 * access token.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using UiPath.CommandLine.Core.Arguments;
using UiPath.CommandLine.Core.Clients;
using UiPath.CommandLine.Core.TraceSources;
using UiPath.Models.NuGetFeed;
using UiPath.Orchestrator.Web.ClientV3;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Contracts.Publish;

namespace UiPath.CommandLine.Core.Utils;

internal static class FeedUtil
{
    public static async Task<(string statusMessage, IEnumerable<PackageSourceInfo> feeds)> GetPackageSourceInfoList(
        IPackageFeedsClient packageFeedsClient,
        IOrchestratorConnectionData orchestratorConnectionData,
        BaseAuthenticatedOptions options,
        bool disableBuiltInNugetFeeds,
        BusinessTraceSource businessTraceSource)
    {
        // With built-in feeds disabled, the list starts empty, so the result holds only
        // Orchestrator feeds, or nothing at all.
        var allPackageSources = disableBuiltInNugetFeeds ? [] : await GetPublicFeeds();
        var (statusMessage, orchestratorFeeds) = await GetOrchestratorFeeds(packageFeedsClient, orchestratorConnectionData, businessTraceSource, options);

        // Null feeds mean Orchestrator was skipped or failed. The returned status message is then
        // null as well.
        if (orchestratorFeeds != null)
        {
            allPackageSources = allPackageSources.Concat(orchestratorFeeds);
        }

        return (statusMessage, allPackageSources);
    }

    private static async Task<(string statusMessage, IEnumerable<PackageSourceInfo> feeds)> GetOrchestratorFeeds(IPackageFeedsClient packageFeedsClient, IOrchestratorConnectionData orchestratorConnectionData, BusinessTraceSource businessTraceSource, BaseAuthenticatedOptions options)
    {
        // Without a URL the method only traces two lines and falls through to return (null, null).
        if (string.IsNullOrEmpty(options.OrchestratorUrl))
        {
            businessTraceSource.TraceInformation("Orchestrator information is not provided, hence, orchestrator feeds will not be used.");
            businessTraceSource.TraceInformation("Proceeding with the local feeds...");
        }
        else
        {
            try
            {
                return await packageFeedsClient.GetFeeds(orchestratorConnectionData);
            }
            catch (Exception e)
            {
                // The error is traced and swallowed, and the caller receives null feeds instead of
                // an exception.
                businessTraceSource.TraceError(e.ToString().WrapPii());
            }
        }

        return (null, null);
    }

    /// <summary>
    /// The only call shown passes no extra paths. Any extra path would serve as both the URL and
    /// the id of its feed.
    /// </summary>
    private static async Task<IEnumerable<PackageSourceInfo>> GetPublicFeeds(params string[] additionalFeedPaths)
    {
        var allFeedModels = new List<FeedModel>
                            {
                                BuildFeedModel("https://pkgs.dev.azure.com/uipath/Public.Feeds/_packaging/UiPath-Official/nuget/v3/index.json", "Official"),
                                BuildFeedModel("https://gallery.uipath.com/api/v2", "Connect"),
                                BuildFeedModel("https://api.nuget.org/v3/index.json", "nuget.org"),
                            };


        var localNuGetFeed = GetLocalNuGetFeed();

        if (localNuGetFeed != null)
        {
            allFeedModels.Add(localNuGetFeed);
        }

        allFeedModels.AddRange(additionalFeedPaths.Select(f => BuildFeedModel(f, f)));

        // Only the URL carries over into PackageSourceInfo; ids and publish method are dropped
        // here.
        return allFeedModels.Select(f => new PackageSourceInfo(f.FeedUrl)).ToList();
    }

    public static FeedModel GetLocalNuGetFeed()
    {
        const string localNuGetFeedName = "Visual Studio Offline Packages";

        // A 64-bit OS checks only the Program Files (x86) folder and a 32-bit OS checks only
        // Program Files. The result is null when the chosen folder is absent.
        if (Environment.Is64BitOperatingSystem)
        {
            const string localNuGetFeedLocation64 = "C:\\Program Files (x86)\\Microsoft SDKs\\NuGetPackages\\";
            if (Directory.Exists(localNuGetFeedLocation64))
            {
                return BuildFeedModel(localNuGetFeedLocation64, localNuGetFeedName);
            }
        }
        else
        {
            const string localNuGetFeedLocation32 = "C:\\Program Files\\Microsoft SDKs\\NuGetPackages\\";
            if (Directory.Exists(localNuGetFeedLocation32))
            {
                return BuildFeedModel(localNuGetFeedLocation32, localNuGetFeedName);
            }
        }

        return null;
    }

    /// <summary>
    /// On success the status message is an empty string, not null. This separates a completed fetch
    /// from a skipped or failed one.
    /// </summary>
    private static async Task<(string statusMessage, IEnumerable<PackageSourceInfo> feeds)> GetFeeds(this IPackageFeedsClient packageFeedsClient, IOrchestratorConnectionData orchestratorConnectionData)
    {
        var statusMessage = string.Empty;
        var orchestratorFeeds = new List<PackageSourceInfo>();

        var feeds = await packageFeedsClient.GetAccessibleFeedsAsync();

        // Feeds whose Purpose is not Nuget are filtered out. The callback reads AccessToken each
        // time it is invoked, not when the list is built.
        orchestratorFeeds = feeds.Body
            .Where(f => f.Purpose == FeedType.Nuget)
            .Select(f => BuildFeedModel(f))
            .Select(f => new PackageSourceInfo(
                f.FeedUrl,
                (_, _) => Task.FromResult(orchestratorConnectionData.AccessToken.ToString()))).ToList();

        return (statusMessage, orchestratorFeeds);
    }

    /// <summary>
    /// Public and local feed models are marked for NuGet publishing.
    /// </summary>
    public static FeedModel BuildFeedModel(string url, string id) => new ()
    {
        FeedUrl = url,
        FeedId = id,
        PublishMethod = PackagePublishMethod.NuGet,
    };

    /// <summary>
    /// Orchestrator feed models leave PublishMethod unset and take the server's feed name as their
    /// id, along with its API key.
    /// </summary>
    private static FeedModel BuildFeedModel(PackageFeedDto f) => new ()
    {
        FeedUrl = f.FeedUrl,
        FeedId = f.Name,
        ApiKey = f.ApiKey,
    };
}
