using StackExchange.Redis;

namespace UiPath.Orchestrator.Core.Communication
{
    /// <summary>
    /// The shared Redis connection: its default database and its pub/sub subscriber.
    /// </summary>
    public interface IRedisConnector
    {
        IDatabase Database { get; }

        ISubscriber Subscriber { get; }
    }
}
