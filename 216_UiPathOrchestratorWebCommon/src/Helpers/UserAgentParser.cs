using System;
using Microsoft.Extensions.Caching.Memory;

namespace UiPath.Orchestrator.Web.Common.Helpers
{
    /// <summary>
    /// Parser for HTTP user agents with caching-based performance optimizations
    /// </summary>
    public static class UserAgentParser
    {
        private static readonly TimeSpan _expiration = TimeSpan.FromDays(3);

        /// <summary>
        /// The cache limit counts entries, since each entry below declares a size of 1; at 10,000
        /// entries new ones are not added.
        /// </summary>
        private static readonly MemoryCacheOptions _cacheOptions = new MemoryCacheOptions() { SizeLimit = 10000 };

        private static readonly IMemoryCache _userAgentsCache = new MemoryCache(_cacheOptions);

        /// <summary>
        /// Parses an user agent text and returns a UserAgent object with detected device specs
        /// </summary>
        public static UserAgent Parse(string userAgentText)
        {
            // The text is trimmed before the cut, so the cache key is at most 512 characters and
            // headers that differ only after that share one entry. A null argument throws here.
            userAgentText = userAgentText.Length > 512 ? userAgentText.Trim().Substring(0, 512) : userAgentText.Trim();
            return _userAgentsCache.GetOrCreate(userAgentText, (entry) =>
            {
                // Sliding expiration keeps frequently seen agents cached; an agent unseen for
                // three days is evicted.
                entry.SlidingExpiration = _expiration;
                // Required because the cache has a SizeLimit; without a size the entry would be
                // rejected.
                entry.Size = 1;

                return new UserAgent(userAgentText);
            });
        }

        /// <summary>
        /// Returns true is user agent text represents Internet Explorer
        /// </summary>
        public static bool IsInternetExplorer(string userAgent)
        {
            return userAgent.Contains("Trident");
        }

        /// <summary>
        /// Returns true is user agent text represents Microsoft Edge Legacy
        /// </summary>
        public static bool IsEdge(string userAgent)
        {
            return userAgent.Contains("Edge");
        }
    }
}
