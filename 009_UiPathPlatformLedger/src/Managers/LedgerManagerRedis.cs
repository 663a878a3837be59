/*
 * Wraps a StackExchange.Redis connection to publish serialized ledger messages and to receive them
 * from subscribed channels. InitializeAsync must run first. It gets or creates a multiplexer from
 * a process-wide cache keyed by connection string, then stores that multiplexer's subscriber,
 * which PublishAync and SubscribeAsync then use. Both methods map an entity name to a channel
 * through Config, so a publisher and a subscriber meet only when their configurations map the
 * entity the same way. Incoming messages are deserialized, stamped with this manager's ids and
 * passed to OnMessageReceived.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using StackExchange.Redis;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Config;
using UiPath.Platform.Ledger.Interfaces;

namespace UiPath.Platform.Ledger.Managers
{
    public sealed class LedgerManagerRedis : ILedgerRedisManager
    {
        private ISubscriber _redisPubSub;
        private readonly ILogger _logger;
        private IConnectionMultiplexer _redisConnection;

        /// <summary>
        /// Static, so every manager in the process with the same connection string shares one
        /// lazily created multiplexer; GetOrAdd keeps one entry per string, and only the stored
        /// entry's value is awaited.
        /// </summary>
        private static readonly ConcurrentDictionary<string, AsyncRetryableLazy<IConnectionMultiplexer>>
            _connections = new ConcurrentDictionary<string, AsyncRetryableLazy<IConnectionMultiplexer>>();

        public LedgerManagerRedis(ILogger<LedgerManagerRedis> logger)
        {
            _logger = logger;
        }

        public LedgerManagerRedisConfiguration Config { get; set; }

        public Func<LedgerMessage, Task<bool>> OnMessageReceived { get; set; }

        public async Task<LedgerTaskStatus> InitializeAsync()
        {
            if (Config == null)
            {
                _logger.LogError("LedgerManagerRedis::InitializeAsync - NULL Config subscriber component id := {0} instance id := {1}", Config?.ComponentId, Config?.InstanceId);
                throw new LedgerInvalidOperation("LedgerSubscriberBase::InitializeAsync -  NULL Config subscriber component id := {0} instance id := {1}", LedgerInvalidOperationCode.RedisManagerInitializedMissingConfiguration, Config?.ComponentId, Config?.InstanceId);
            }

            LedgerTaskStatus result = LedgerTaskStatus.Success;

            _logger.LogInformation("LedgerManagerRedis::InitializeAsync - Initializing component id := {0} instance id := {1}", Config.ComponentId, Config.InstanceId);

            // The factory runs inside the lazy, and its Config reads come from the manager that
            // added the entry, so its log lines can show another instance's ids.
            _redisConnection =
                await _connections
                    .GetOrAdd(Config.ConnectionString, (string connectionString)
                        => new AsyncRetryableLazy<IConnectionMultiplexer>(async (CancellationToken ct) =>
                        {
                            ConfigurationOptions connectionOptions = ConfigurationOptions.Parse(connectionString);
                            IConnectionMultiplexer connection = null;
                            
                            // A connection failure is caught and becomes a null result, which the
                            // check below turns into Fail instead of an exception.
                            try
                            {
                                connection = await ConnectionMultiplexer.ConnectAsync(connectionOptions);
                                
                                _logger.LogDebug("LedgerManagerRedis::InitializeAsync - component id := {0} instance id := {1} creating new RedisMultiplexer connection with connection string := {2}", Config.ComponentId, Config.InstanceId, connectionOptions.ToString(false));
                            }
                            catch (Exception exception)
                            {
                                _logger.LogError("LedgerManagerRedis::InitializeAsync - component id := {0} instance id := {1} failed to create new RedisMultiplexer connection with connection string := {2} exception := {3}", Config.ComponentId, Config.InstanceId, connectionOptions.ToString(false), exception);
                            }

                            return connection;
                        }))
                    .GetValueAsync(default);

            if (_redisConnection == null)
            {
                result = LedgerTaskStatus.Fail;

                _logger.LogError("LedgerManagerRedis::InitializeAsync - component id := {0} instance id := {1} failed NULL connection with connection string := {2}", Config.ComponentId, Config.InstanceId, GetSafeConnectionString(Config.ConnectionString));
            }

            if (result == LedgerTaskStatus.Success)
            {
                // Reached only with a live connection; a null subscriber is logged, but the method
                // still returns Success.
                _redisPubSub = _redisConnection.GetSubscriber();

                if (_redisPubSub != null)
                {
                    _logger.LogDebug("LedgerManagerRedis::InitializeAsync - component id := {0} instance id := {1} retrieve pub sub interface := {2}", Config.ComponentId, Config.InstanceId, GetSafeConnectionString(Config.ConnectionString));
                }
                else
                {
                    _logger.LogError("LedgerManagerRedis::InitializeAsync - component id := {0} instance id := {1} failed to retrieve pub sub interface := {2}", Config.ComponentId, Config.InstanceId, GetSafeConnectionString(Config.ConnectionString));
                }
            }

            return result;
        }

        public async Task<LedgerTaskStatus> PublishAync(LedgerMessage message)
        {
            LedgerTaskStatus result = LedgerTaskStatus.Success;

            _logger.LogDebug("LedgerManagerRedis::PublishAync - component id := {0} instance id := {1} message id := {2} ledger id := {3}", Config.ComponentId, Config.InstanceId, message.MessageId, message.Entity.LedgerId);

            try
            {
                // With PatternMode.Auto the library treats a name holding glob characters such as
                // * as a pattern channel.
                RedisChannel channel = new RedisChannel(GetChannelName(message.Entity.EntityName), RedisChannel.PatternMode.Auto);
            
                LedgerSerializer<LedgerMessage> serializer = new LedgerSerializer<LedgerMessage>(_logger);
            
                await _redisPubSub.PublishAsync(channel, serializer.Serialize(message));
            }
            catch (Exception exception) when (RedisExceptionFilter(exception))
            {
                // Only Redis exceptions become Fail; any other exception, such as one from a
                // message with no Entity, propagates to the caller.
                _logger.LogError("LedgerManagerRedis::PublishAync - component id := {0} instance id := {1} failed to publish message id := {2} ledger id := {3} exception {4}", Config.ComponentId, Config.InstanceId, message.MessageId, message.Entity.LedgerId, exception);
                result = LedgerTaskStatus.Fail;
            }

            return result;
        }


        /// <summary>
        /// Subscribes every topic concurrently with one handler, and takes each channel from the
        /// topic's EntityType, not its TopicName. OnMessageReceived must already be set because the
        /// handler invokes it. topics is enumerated up to three times, so it should be a repeatable
        /// sequence.
        /// </summary>
        public async Task<LedgerTaskStatus> SubscribeAsync(IEnumerable<LedgerTopic> topics)
        {
            LedgerTaskStatus result = LedgerTaskStatus.Success;
            
            _logger.LogDebug("LedgerManagerRedis::SubscribeAsync - component id := {0} instance id := {1} Topics := {2}", Config.ComponentId, Config.InstanceId, string.Join(", ", topics.Select(X => X.TopicName)));

            try
            {
                // If any subscription throws a Redis exception the result is Fail, though
                // subscriptions that already succeeded stay registered.
                await Task.WhenAll(topics.Select(e => _redisPubSub.SubscribeAsync(GetChannelName(e.EntityType), this.OnNewRedisMessage)));
            }
            catch (Exception exception) when (RedisExceptionFilter(exception))
            {
                result = LedgerTaskStatus.Fail;
                _logger.LogError("LedgerManagerRedis::SubscribeAsync - component id := {0} instance id := {1} Topics := {2}", Config.ComponentId, Config.InstanceId, string.Join(", ", topics.Select(X => X.TopicName)));
            }

            return result;
        }

        /// <summary>
        /// Matches timeouts, server errors and any other RedisException; other exceptions escape
        /// the catch blocks that use this filter.
        /// </summary>
        private static bool RedisExceptionFilter(Exception e)
        {
            return e is RedisTimeoutException || e is RedisServerException || e is RedisException;
        }

        /// <summary>
        /// Used for logging: ToString(false) leaves out the password, and an unparsable string
        /// yields an empty string instead of throwing.
        /// </summary>
        internal static string GetSafeConnectionString(string connectionString)
        {
            try
            {
                return ConfigurationOptions.Parse(connectionString).ToString(false);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Falls back to DefaultTopicName when the map is null or lacks the key. For example, with
        /// a map from Job to a topic named jobs, Job goes to jobs and Queue goes to the default.
        /// </summary>
        private string GetChannelName(string entityName)
        {
            if (Config.EntityToTopic != null && Config.EntityToTopic.TryGetValue(entityName, out LedgerTopic topic))
            {
                return topic.TopicName;
            }

            return Config.DefaultTopicName;
        }
        
        /// <summary>
        /// Runs for each message on a subscribed channel. SubscriberId and ClientId are overwritten
        /// with this manager's ids so downstream code sees which component and instance received
        /// it.
        /// </summary>
        private void OnNewRedisMessage(RedisChannel channel, RedisValue value)
        {
            _logger.LogDebug("LedgerManagerRedis::OnNewRedisMessage - component id := {0} instance id := {1} ", Config.ComponentId, Config.InstanceId);
            LedgerSerializer<LedgerMessage> serializer = new LedgerSerializer<LedgerMessage>(_logger);
            LedgerMessage message = serializer.Deserialize(value);
            message.SubscriberId = Config.ComponentId;
            message.ClientId = Config.InstanceId;
            
            _logger.LogDebug("LedgerManagerRedis::OnNewRedisMessage - component id := {0} instance id := {1} deserialized message id := {2} ledger id := {3}", Config.ComponentId, Config.InstanceId, message.MessageId, message.Entity.LedgerId);
            
            // The returned task is not awaited, so this handler returns once the callback reaches
            // its first await; a null callback throws here.
            OnMessageReceived.Invoke(message);
        }
    }
}
