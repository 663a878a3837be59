/*
 * Pairs a choice of cache backend with the values the Redis store uses.
 */
namespace UiPath.Caching;

public class CacheSettings
{
    public CacheType CacheType { get; set; }
    public RedisSettings RedisSettings { get; set; }
}
