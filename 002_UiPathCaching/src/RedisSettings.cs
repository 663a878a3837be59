/*
 * Holds the Redis connection and retry values; the connection string is built from the host parts
 * unless one is set directly.
 */
namespace UiPath.Caching;

public class RedisSettings
{
    public string HostName { get; set; }

    public string Namespace { get; set; }

    public string Password { get; set; }

    public string Port { get; set; }

    public int RetryCount { get; set; } = 3;

    public int DelayInSecs { get; set; } = 2;

    public int ConnectTimeOutInMS { get; set; } = 15000;

    private string _connectionString;
    public string ConnectionString
    {
        get
        {
            // Built on the first read when none is set; later changes to host, port or password
            // leave a string that is already built unchanged.
            if(string.IsNullOrEmpty(_connectionString))
            {
                _connectionString = $"{HostName}.{Namespace}.svc.cluster.local:{Port},password={Password},abortConnect=false";
            }

            return _connectionString;
        }
        set { _connectionString = value; }
    }

    public string KeyspacePrefix { get; set; }
}
