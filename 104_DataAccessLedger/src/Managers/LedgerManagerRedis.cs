/*
 * Bridges ledger messages to Redis pub/sub: InitializeAsync obtains a multiplexer, reused from a
 * process-wide cache keyed by connection string, and stores its subscriber. PublishAync then
 * serializes a message onto a channel chosen from its entity name, and SubscribeAsync registers
 * OnNewRedisMessage on one channel per topic. Incoming payloads are deserialized, stamped with
 * this component's ids and handed to OnMessageReceived. Config must be set before InitializeAsync,
 * and InitializeAsync must succeed before publishing or subscribing, because both use the stored
 * subscriber. Redis exceptions become Fail results instead of being thrown.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using DataAccess.Ledger.Common;
using DataAccess.Ledger.Config;
using DataAccess.Ledger.Interfaces;
using Microsoft.Extensions.Logging;
using StackExchange.Redis;
using System.Linq;
using System;

namespace DataAccess.Ledger.Managers
{
    using System.Linq;

    [SuppressMessage("StyleCop.CSharp.SpacingRules", "SA1008:OpeningParenthesisMustBeSpacedCorrectly", Justification = "Reviewed.")]
    public sealed class LedgerManagerRedis : ILedgerRedisManager
    {
        private ISubscriber _redisPubSub;                                
        private readonly ILogger _logger;

        private IConnectionMultiplexer _redisConnection;
        /// <summary>
        /// Static, so every instance in the process shares it, and it is created on first access;
        /// it holds one multiplexer per distinct connection string, so managers with equal strings
        /// share a connection.
        /// </summary>
        private static readonly Lazy<ConcurrentDictionary<string, IConnectionMultiplexer>> _connections = new Lazy<ConcurrentDictionary<string, IConnectionMultiplexer>>();

        public LedgerManagerRedis(ILogger<LedgerManagerRedis> logger)
        {
            _logger = logger;
        }

        public LedgerManagerRedisConfiguration Config { get; set; }

        /// <summary>
        /// Called from OnNewRedisMessage for each received message, so it must be assigned before
        /// SubscribeAsync; the task it returns is not awaited there.
        /// </summary>
        public Func<LedgerMessage, Task<bool>> OnMessageReceived { get; set; }

        public async Task<LedgerTaskStatus> InitializeAsync()
        {
            // A missing Config throws instead of returning Fail.
            if (Config == null)
            {
                _logger.LogError("LedgerManagerRedis::InitializeAsync - NULL Config subscriber component id := {0} instance id := {1}", Config?.ComponentId, Config?.InstanceId);
                throw new LedgerInvalidOperation("LedgerSubscriberBase::InitializeAsync -  NULL Config subscriber component id := {0} instance id := {1}", LedgerInvalidOperationCode.RedisManagerInitializedMissingConfiguration, Config?.ComponentId, Config?.InstanceId);
            }

            var result = LedgerTaskStatus.Success;

            _logger.LogInformation("LedgerManagerRedis::InitializeAsync - Initializing component id := {0} instance id := {1}", Config.ComponentId, Config.InstanceId);

            // Cleared first so that a connection from an earlier call is not kept if the cache has
            // no entry and connecting fails.
            _redisConnection = null;
            // If the connection string is already cached, that multiplexer is reused and no new
            // connection is opened.
            if (_connections.Value.ContainsKey(Config.ConnectionString))
            {
                _connections.Value.TryGetValue(Config.ConnectionString, out _redisConnection);
            }

            if (_redisConnection == null)
            {
                // create a new connection
                var c = ConfigurationOptions.Parse(Config.ConnectionString);

                // A failed connect is caught and recorded as Fail; an exception from parsing the
                // connection string on the line above is outside this try and reaches the caller.
                try
                {
                    _redisConnection = await ConnectionMultiplexer.ConnectAsync(c);
                    _logger.LogDebug("LedgerManagerRedis::InitializeAsync - component id := {0} instance id := {1} creating new RedisMultiplexer connection with connection string := {2}", Config.ComponentId, Config.InstanceId, GetSafeConnectionString());                                   
                }
                catch (Exception e)
                {
                    result = LedgerTaskStatus.Fail;
                    _logger.LogError("LedgerManagerRedis::InitializeAsync - component id := {0} instance id := {1} failed to create new RedisMultiplexer connection with connection string := {2} exception := {3}",
                        Config.ComponentId, Config.InstanceId, GetSafeConnectionString(), e);
                }

                if (result == LedgerTaskStatus.Success)
                {
                    // TryAdd keeps whichever multiplexer was added first for this string; if
                    // another instance added one meanwhile, this instance keeps using the
                    // connection it just opened.
                    _connections.Value.TryAdd(Config.ConnectionString, _redisConnection);
                }
            }

            // Guards the subscriber step below so it only runs when a multiplexer is present.
            if (_redisConnection == null)
            {
                result = LedgerTaskStatus.Fail;
                _logger.LogError("LedgerManagerRedis::InitializeAsync - component id := {0} instance id := {1} failed NULL connection with connection string := {2}",
                    Config.ComponentId, Config.InstanceId, GetSafeConnectionString());
            }

            if (result == LedgerTaskStatus.Success)
            {

                // The subscriber is stored for PublishAync and SubscribeAsync; if it comes back
                // null the result stays Success and only an error is logged.
                _redisPubSub = _redisConnection.GetSubscriber();

                if (_redisPubSub != null)
                {
                    _logger.LogDebug("LedgerManagerRedis::InitializeAsync - component id := {0} instance id := {1} retrieve pub sub interface := {2}",
                        Config.ComponentId, Config.InstanceId, GetSafeConnectionString());
                }
                else
                {
                    _logger.LogError("LedgerManagerRedis::InitializeAsync - component id := {0} instance id := {1} failed to retrieve pub sub interface := {2}",
                        Config.ComponentId, Config.InstanceId, GetSafeConnectionString());
                }
            }

            return result;
        }

        /// <summary>
        /// Returns Fail only for Redis exceptions; serializer errors and other exceptions reach the
        /// caller, and a null message or Entity throws in the log call before the try.
        /// </summary>
        public async Task<LedgerTaskStatus> PublishAync(LedgerMessage message)
        {
            var result = LedgerTaskStatus.Success;

            _logger.LogDebug("LedgerManagerRedis::PublishAync - component id := {0} instance id := {1} message id := {2} ledger id := {3}",
                Config.ComponentId, Config.InstanceId, message.MessageId, message.Entity.LedgerId);

            // Entities without a mapping all share DefaultTopicName as their channel;
            // PatternMode.Auto lets the library treat names containing glob characters such as *
            // as patterns.
            try
            {
                // use Entity Name as the message Redis channel name.
                RedisChannel channel = new RedisChannel(GetChannelName(message.Entity.EntityName), RedisChannel.PatternMode.Auto);

                // The serialized text is the payload that OnNewRedisMessage deserializes on the
                // receiving side.
                var jsonSerializer = new LedgerSerializer<LedgerMessage>(_logger);

                await _redisPubSub.PublishAsync(channel, jsonSerializer.Serialize(message));
            }
            catch (Exception e) when (RedisExceptionFilter(e))
            {
                _logger.LogError("LedgerManagerRedis::PublishAync - component id := {0} instance id := {1} failed to publish message id := {2} ledger id := {3} exception {4}",
                        Config.ComponentId, Config.InstanceId, message.MessageId, message.Entity.LedgerId, e);
                result = LedgerTaskStatus.Fail;
            }

            return result;
        }

        /// <summary>
        /// Subscribes to all topics concurrently; if any subscription throws a Redis exception the
        /// call returns Fail, and subscriptions that already succeeded stay in place. The topics
        /// sequence is enumerated once for logging and again for subscribing.
        /// </summary>
        public async Task<LedgerTaskStatus> SubscribeAsync(IEnumerable<LedgerTopic> topics)
        {
            var result = LedgerTaskStatus.Success;

            _logger.LogDebug("LedgerManagerRedis::SubscribeAsync - component id := {0} instance id := {1} Topics := {2}", Config.ComponentId, Config.InstanceId,
                string.Join(", ", topics.Select(X => X.TopicName)));

            // Each topic's EntityType is the lookup key. Example: with EntityToTopic mapping
            // "Order" to a topic named "orders", subscribing a topic whose EntityType is "Order"
            // and publishing an entity named "Order" both use channel "orders".
            try
            {
                // subscribe to messages
                await Task.WhenAll( topics.Select( e => _redisPubSub.SubscribeAsync(GetChannelName(e.EntityType), OnNewRedisMessage ) ));
            }
            catch (Exception e) when (RedisExceptionFilter(e))
            {
                result = LedgerTaskStatus.Fail;
                _logger.LogError("LedgerManagerRedis::SubscribeAsync - component id := {0} instance id := {1} Topics := {2}", 
                    Config.ComponentId, Config.InstanceId, string.Join(", ", topics.Select(X => X.TopicName)));
            }

            return result;
        }

        /// <summary>
        /// RedisTimeoutException and RedisServerException derive from RedisException, so this
        /// matches any RedisException; other exceptions pass by both catch blocks and reach the
        /// caller.
        /// </summary>
        private static bool RedisExceptionFilter(Exception e)
        {
            return e is RedisTimeoutException || e is RedisServerException || e is RedisException;
        }

        /// <summary>
        /// ToString(false) renders the parsed options without the password, for log lines; an
        /// unparseable string logs as empty so the error paths do not throw again.
        /// </summary>
        private string GetSafeConnectionString()
        {
            try
            {
                return ConfigurationOptions.Parse(Config.ConnectionString).ToString(false);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Example: with "Order" mapped to a topic named "orders", "Order" yields "orders" and an
        /// unmapped "Invoice" yields DefaultTopicName, which is "LedgerDefault" unless changed; a
        /// null map always yields the default.
        /// </summary>
        private string GetChannelName(string entityName)
        {
            LedgerTopic topic = null;
            if (Config.EntityToTopic != null && Config.EntityToTopic.TryGetValue(entityName, out topic))
            {
                return topic.TopicName;
            }

            return Config.DefaultTopicName;
        }


        /// <summary>
        /// Runs as the library callback for every message on a subscribed channel; the channel
        /// argument is not used, so everything the handler needs comes from the payload.
        /// </summary>
        private void OnNewRedisMessage( RedisChannel channel, RedisValue value)
        {
            _logger.LogDebug("LedgerManagerRedis::OnNewRedisMessage - component id := {0} instance id := {1} ", Config.ComponentId, Config.InstanceId);

            var jsonSerializer = new LedgerSerializer<LedgerMessage>(_logger);

            var message = jsonSerializer.DeSerialize(value);

            // Replaces the ids in the payload with this receiver's component and instance ids, so
            // handlers see which receiver got the message.
            message.SubscriberId = Config.ComponentId;
            message.ClientId = Config.InstanceId;

            _logger.LogDebug("LedgerManagerRedis::OnNewRedisMessage - component id := {0} instance id := {1} deserialized message id := {2} ledger id := {3}",
                Config.ComponentId, Config.InstanceId, message.MessageId, message.Entity.LedgerId);

            // A null handler throws here, and the returned task is discarded.
            OnMessageReceived(message);
        }
    }
}
