/*
 * Hides package sources that a periodic background check found unreachable. When the profile flag
 * is on, the constructor starts a timer. The timer fires at once and then every two minutes,
 * probes each enabled configured source in parallel, and replaces the shared set of failed source
 * strings. FilterAvailableSources drops sources found in that set. Until the first check
 * completes, or when the flag is off, the set is empty and every source passes through.
 */
using NuGet.Configuration;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.NuGet;
using UiPath.Studio.Contracts.Profile;

#nullable enable
namespace UiPath.Studio.Core.CommonServices
{
    public sealed class NugetSourceFilterService : INugetSourceFilterService
    {
        /// <summary>
        /// Timer period in milliseconds: 120,000 ms is two minutes.
        /// </summary>
        private const int RefreshInterval = 120_000;
        private static readonly (bool IsSuccess, string Reason) SuccessReason = (true, string.Empty);

        /// <summary>
        /// Holds the Source strings that failed the latest check. Each check assigns a new set and
        /// never edits an existing one.
        /// </summary>
        private HashSet<string> _disabledFeeds;
        private Timer? _timer;
        public NugetSourceFilterService(IProfile profile)
        {
            _disabledFeeds = new HashSet<string>();
            if (ShouldFilter(profile))
            {
                StartValidation();
            }
        }

        private static bool ShouldFilter(IProfile profile)
        {
            return profile.IsAvailable && profile.GetFlag("FilterUnreachableNugetFeedsOnRestore");
        }

        void StartValidation()
        {
            _timer = new Timer
            (GetCallback(OnTimerElapsed),
                    state: null,
                    dueTime: 0,
                    period: RefreshInterval);
        }
        
        private static TimerCallback GetCallback(Func<object?, Task> action)
        {
            // The async lambda becomes a void-returning TimerCallback, so this catch keeps an
            // exception from escaping onto a thread-pool thread, where it would go unhandled.
            return async (state) =>
            {
                try
                {
                    await action.Invoke(state);
                }
                catch (Exception ex)
                {
                    Trace.TraceError($"Feed availability check failed: {ex}");
                }
            };
        }

        private async Task OnTimerElapsed(object? state)
        {
            IEnumerable<string> disabledFeeds = await FilterOnlyAvailableSources(GetConfiguredFeed());
            // Swapping the reference lets an enumeration already under way keep reading its own
            // snapshot.
            _disabledFeeds = new HashSet<string>(disabledFeeds);
        }

        private static IEnumerable<global::NuGet.Configuration.PackageSource> GetConfiguredFeed() => UiPathUtils.GetConfiguredSources();

        public IEnumerable<PackageSource> FilterAvailableSources(IEnumerable<PackageSource> sources)
        {
            // The snapshot is taken on the first MoveNext, so a refresh during the loop does not
            // change the outcome of that pass.
            var disabledFeeds = _disabledFeeds;

            foreach (var source in sources)
            {
                // Matches only the exact, case-sensitive Source string.
                if (!disabledFeeds.Contains(source.Source))
                {
                    yield return source;
                }
            }
        }

        /// <summary>
        /// Returns the Source of each enabled feed that fails its check, in arbitrary order.
        /// Disabled feeds are never probed or returned. A ConcurrentBag is used because the
        /// parallel tasks add to it concurrently.
        /// </summary>
        public static async Task<IEnumerable<string>> FilterOnlyAvailableSources(IEnumerable<global::NuGet.Configuration.PackageSource> sources)
        {
            var disabledSources = new ConcurrentBag<string>();

            await Task.WhenAll(sources.Where(feed => feed.IsEnabled)
                .Select(feed => Task.Run(async () =>
                {
                    var (isReachable, reason) = await IsSourceReachable(feed);
                    if (!isReachable)
                    {
                        disabledSources.Add(feed.Source);
                        Trace.TraceWarning($"Feed {feed.Source} has been disabled. Reason: {reason}");
                    }
                }))
                .ToArray());
            return disabledSources;
        }

        private static async Task<(bool IsSuccess, string Reason)> IsSourceReachable(global::NuGet.Configuration.PackageSource source)
        {
            try
            {
                // For a local feed, only the existence of the directory is tested.
                if (source.IsLocal)
                {
                    if (Directory.Exists(source.Source))
                    {
                        return SuccessReason;
                    }
                    return (IsSuccess: false, Reason: $"Path {source.Source} is unreachable");
                }

                using HttpClient client = new HttpClient();
                // A probe lasting longer than five seconds throws, and the catch below reports it
                // as unreachable.
                client.Timeout = TimeSpan.FromSeconds(5);
                HttpResponseMessage response = await client.GetAsync(source.Source, HttpCompletionOption.ResponseHeadersRead);
                // Only these three statuses count as unreachable; for example, a 404 or a 500
                // still returns success.
                if (response.StatusCode is HttpStatusCode.GatewayTimeout or HttpStatusCode.RequestTimeout or HttpStatusCode.Forbidden)
                {
                    return (false, response.ReasonPhrase);
                }
                return SuccessReason;
            }
            catch (Exception ex)
            {
                // Any failure, such as DNS, a refused connection or a timeout, marks the source
                // unreachable, with the full exception text as the reason.
                return (false, ex.ToString());
            }
        }
    }
}
