using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NuGet.Configuration;
using UiPath.Service.Api;

namespace UiPath.Executor.Debugger.Client.Services
{
    public static class ServicePackageSources
    {
        /// <summary>
        /// The server's activity feeds as package sources, the access token as their password. A
        /// robot whose service does not answer has no server feeds: the failure is traced and no
        /// source is returned.
        /// </summary>
        public static async Task<IEnumerable<PackageSource>> GetServiceActivitySources(IStudioAgentOperations operations, StudioAgentMessage message, Func<bool, CancellationToken, Task<string>> getToken)
        {
            ServiceFeed[] feeds;
            try
            {
                feeds = await operations.GetActivityFeeds(message);
            }
            catch (Exception e)
            {
                Trace.TraceWarning($"No server feeds: {e.Message}");
                return Enumerable.Empty<PackageSource>();
            }
            if (feeds == null || feeds.Length == 0)
                return Enumerable.Empty<PackageSource>();
            var token = await getToken(false, default);
            return feeds.Select(f => new PackageSource(f.Url, f.Name ?? f.Url)
            {
                Credentials = token == null ? null : new PackageSourceCredential(f.Name ?? f.Url, "token", token, true, null)
            }).ToList();
        }
    }

}
