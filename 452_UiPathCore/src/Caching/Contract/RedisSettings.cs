/*
 * Redis connection settings, with retry and timeout defaults. The connection string is either set
 * directly or built from the host, port, password and SSL flag when it is first read.
 */
using UiPath.Caching.Redis;

namespace UiPath.Core.Caching.Contract
{
    public class RedisSettings : IRedisSettings
    {
        private string _connectionString;

        public string HostName { get; set; }
        public string Password { get; set; }
        public string Port { get; set; }
        public bool SslEnabled { get; set; }

        public string ConnectionString
        {
            get
            {
                // The string is built only while the field is null or empty, and the result is
                // then kept. For example, host h, port 1, password p and SSL on give
                // "h:1,password=p,ssl=True,abortConnect=false". Field changes made after that
                // first read are not reflected.
                if (string.IsNullOrEmpty(_connectionString))
                {
                    _connectionString = $"{HostName}:{Port},password={Password},ssl={SslEnabled},abortConnect=false";
                }

                return _connectionString;
            }
            set
            {
                _connectionString = value;
            }
        }
        public string KeyspacePrefix { get; set; }
        public string Namespace { get; set; }

        public int RetryCount { get; set; } = 3;
        public int DelayInMS { get; set; } = 600;
        public int ConnectTimeOutInMS { get; set; } = 15000;
        public int SyncTimeOutInMS { get; set; } = 100;
    }
}
