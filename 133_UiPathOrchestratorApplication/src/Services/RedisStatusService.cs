/*
 * Decorates another IStatusService with a Redis health check: GetStatus pings the Redis database
 * first, so a failed ping stops the call before the wrapped service's check runs.
 */
using System.Threading.Tasks;
using StackExchange.Redis;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Core.Communication;

namespace UiPath.Orchestrator.Application.Services
{
    public class RedisStatusService : IStatusService
    {
        private readonly IRedisConnector _redisConnector;
        private readonly IStatusService _decorated;

        public RedisStatusService(IStatusService decorated, IRedisConnector redisConnector)
        {
            _redisConnector = redisConnector;
            _decorated = decorated;
        }

        public async Task GetStatus()
        {
            await _redisConnector.Database.PingAsync();
            await _decorated.GetStatus();
        }
    }
}
