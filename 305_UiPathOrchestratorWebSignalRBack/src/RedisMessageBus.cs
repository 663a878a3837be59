/*
 * Keeps an increasing message id in step across server instances through one Redis channel whose
 * name is also the counter key. StartAsync seeds the local id with an INCR and subscribes, at most
 * once. PublishAsync increments, publishes "id:topic" and gets the id back in a single script.
 * Both the publish path and the subscription callback pass through SetLastMessageId, which only
 * raises the stored id, and then hand the topic and id to the inherited WriteMessage.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using StackExchange.Redis;
using UiPath.Orchestrator.Core.Communication;

namespace UiPath.Orchestrator.Web.SignalR.BackwardsCompatibility
{
    internal sealed class RedisMessageBus : MessageBus, IDisposable
    {
        private const string Channel = "UiPath.NotSignalR";

        private readonly IRedisConnector _redis;
        /// <summary>
        /// This array is built once and reused by every script call.
        /// </summary>
        private readonly RedisKey[] _channelKeys;
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);

        private long _lastMessageId;
        private bool _started;

        public RedisMessageBus(IRedisConnector redis)
        {
            _channelKeys = new RedisKey[] { Channel };
            _redis = redis;
        }

        public override long LastMessageId => _lastMessageId;

        public override async Task StartAsync()
        {
            // This unlocked check is a fast path. The second check inside the semaphore stops two
            // concurrent callers from both incrementing and subscribing.
            if (_started)
            {
                return;
            }

            try
            {
                await _semaphore.WaitAsync();
                if (!_started)
                {
                    // INCR returns a value above every id published so far, so a new instance
                    // never starts behind the shared counter.
                    _lastMessageId = await _redis.Database.StringIncrementAsync(Channel);
                    await _redis.Subscriber.SubscribeAsync(Channel, OnMessageReceived);
                    // The flag is set only after both calls succeed, so a failed start can be
                    // retried.
                    _started = true;
                }
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public override async Task PublishAsync(string topic)
        {
            // INCR and PUBLISH run in one script, so ids reach the channel in the order they were
            // issued. For example, with the counter at 41 and topic "jobs", the channel receives
            // "42:jobs" and 42 is returned.
            const string script = @"local nextId = redis.call('INCR', KEYS[1])
                      local payload = nextId .. ':' .. ARGV[1]
                      redis.call('PUBLISH', KEYS[1], payload)
                      return nextId";
            
            var nextId = (long)await _redis.Database.ScriptEvaluateAsync(script, _channelKeys, new RedisValue[] { topic });

            SetLastMessageId(nextId);
            WriteMessage(topic, nextId);
        }

        public void Dispose()
        {
            _semaphore.Dispose();
        }

        /// <summary>
        /// This is a lock-free maximum. It returns early if another thread has stored a larger id,
        /// and otherwise repeats the compare-exchange until the stored value is at least nextId.
        /// With 40 stored, nextId 42 stores 42, while nextId 39 leaves 40.
        /// </summary>
        private void SetLastMessageId(long nextId)
        {
            long currentId;
            do
            {
                currentId = _lastMessageId;

                if (currentId > nextId)
                {
                    // the current Id is bigger than the new one
                    return;
                }
            }
            while (Interlocked.CompareExchange(ref _lastMessageId, nextId, currentId) < nextId);
        }

        private void OnMessageReceived(RedisChannel channel, RedisValue value)
        {
            string message = value;
            int separator = message.IndexOf(':', StringComparison.Ordinal);

            // Payloads with nothing before the colon or nothing after it, such as ":x" or "7:",
            // are dropped.
            if (separator <= 0 || message.Length <= separator + 1)
            {
                return;
            }

            if (!long.TryParse(message.AsSpan(0, separator), out long nextId))
            {
                return;
            }

            SetLastMessageId(nextId);
            // Only the first colon splits the payload, so "9:a:b" gives id 9 and topic "a:b".
            WriteMessage(message.Substring(separator + 1), nextId);
        }
    }
}
