/*
 * Default expiry values for cache entries, held as the strings "3600" and "600" until changed.
 */
using UiPath.Core.Caching.Contract;

namespace UiPath.Core.Caching
{
    public class CacheExpirySettings : ICacheExpirySettings
    {
        public string AbsoluteExpireTime { get; set; } = "3600";
        public string UnusedExpireTime { get; set; } = "600";
    }
}
