/*
 * Load-balancer options: flags for Redis or a SQL Server cache, Redis connection strings, and a
 * sliding expiration of 600 seconds by default.
 */
namespace UiPath.IdentityServer.Application.Settings
{
    public class LoadBalancerSettings
    {
        public bool UseRedis { get; set; }
        public bool UseSQLServerCache { get; set; }
        public string RedisConnectionString { get; set; }
        public string AdditionalRedisConfigString { get; set; }
        public int SlidingExpirationTimeInSeconds { get; set; } = 600;
    }
}
