/*
 * Plain holder for a Redis server's host, port and password.
 */
namespace UiPath.Core.Caching
{
    public class RedisSettings
    {
        public string Server { get; set; }
        public int Port { get; set; }
        public string Password { get; set; }
    }
}
