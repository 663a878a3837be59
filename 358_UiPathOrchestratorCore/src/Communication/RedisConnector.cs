using StackExchange.Redis;

namespace UiPath.Orchestrator.Core.Communication
{
    /// <summary>
    /// <see cref="IRedisConnector"/> over one multiplexed connection.
    /// </summary>
    public class RedisConnector : IRedisConnector
    {
        private readonly IConnectionMultiplexer _connection;

        public RedisConnector(IConnectionMultiplexer connection)
        {
            _connection = connection;
        }

        public IDatabase Database => _connection.GetDatabase();

        public ISubscriber Subscriber => _connection.GetSubscriber();
    }
}
