/*
 * Builds NuGet package sources for a job. Caller feeds are merged with the sources returned for
 * the master job, which are fetched through the studio agent operations with the token provider's
 * GetTokenAsync passed along. A fixed predefined list is kept only where each source is remote or
 * exists on disk.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using NuGet.Configuration;
using UiPath.Executor.Debugger.Client.Services;
using UiPath.RemoteDebugging.Agent.Common;
using UiPath.Service.Api;

namespace UiPath.RemoteDebugging.Agent.Services;

internal class FeedsProvider: IFeedsProvider
{
    private readonly IStudioAgentOperations _studioAgentOperations;
    private readonly IAccessTokenProvider _accessTokenProvider;
    private readonly IFileSystem _fileSystem;

    public FeedsProvider(IStudioAgentOperations studioAgentOperations, IAccessTokenProvider accessTokenProvider, IFileSystem fileSystem)
    {
        _studioAgentOperations = studioAgentOperations;
        _accessTokenProvider = accessTokenProvider;
        _fileSystem = fileSystem;
    }

    public async Task<IEnumerable<PackageSource>> GetFeedsAsync(Guid masterJobId, IEnumerable<string> feeds)
    {
        var orchestratorFeeds = await GetOrchestratorPackageSourcesAsync(masterJobId);
        // Null or empty source strings are dropped so they cannot hide a caller feed.
        var orchestratorFeedsSources = orchestratorFeeds.Select(f => f.Source).Where(s => !string.IsNullOrEmpty(s)).ToHashSet();
        // Caller feeds that equal a returned source under the default case-sensitive string
        // comparison are dropped, so the returned entry is used instead; for example, feeds a,b
        // with a returned b give new PackageSource(a) plus the returned b.
        return feeds.Where(f => !orchestratorFeedsSources.Contains(f)).Select(f => new PackageSource(f)).Union(orchestratorFeeds);
    }

    public IEnumerable<PackageSource> GetPredefinedFeeds()
    {
        var predefinedFeeds = new List<PackageSource>();
        foreach (var feed in AgentConstants.PredefinesPackageSources)
        {
            var packageSource = new PackageSource(feed);
            // Remote sources are kept without a check; local ones are kept only when their
            // directory exists in the injected file system.
            if (!packageSource.IsLocal || _fileSystem.Directory.Exists(packageSource.Source))
            {
                predefinedFeeds.Add(packageSource);
            }
            else
            {
                Trace.TraceInformation($"Predefined feed: {feed} does not exist.");
            }
        }

        return predefinedFeeds;
    }

    private Task<IEnumerable<PackageSource>> GetOrchestratorPackageSourcesAsync(Guid masterJobId)
    {
        var request = new StudioAgentMessage{ MasterJobId = masterJobId };
        // Only the master job id is set on the request message.
        return ServicePackageSources.GetServiceActivitySources(_studioAgentOperations, request, _accessTokenProvider.GetTokenAsync);
    }
}
