/*
 * The Redis connection contract implemented by RedisSettings: host, port, password and SSL parts,
 * an overridable connection string, key naming, and retry and timeout values.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Caching.Redis
{
    public interface IRedisSettings
    {
        string ConnectionString { get; set; }
        int ConnectTimeOutInMS { get; set; }
        int DelayInMS { get; set; }
        string HostName { get; set; }
        string KeyspacePrefix { get; set; }
        string Namespace { get; set; }
        string Password { get; set; }
        string Port { get; set; }
        int RetryCount { get; set; }
        int SyncTimeOutInMS { get; set; }
        bool SslEnabled { get; set; }
    }
}
