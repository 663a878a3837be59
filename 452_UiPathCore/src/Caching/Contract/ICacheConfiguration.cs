/*
 * Cache setup contracts: a choice between in-memory and Redis, and expiry settings held as
 * strings.
 */
namespace UiPath.Core.Caching.Contract
{
    public enum CacheType
    {
        InMemory,
        Redis
    }

    public interface ICacheExpirySettings
    {
        string AbsoluteExpireTime { get; set; }
        string UnusedExpireTime { get; set; }
    }
}
