/*
 * Keeps online clients in Redis: one hash maps each connection id to the client serialized as
 * JSON, and one set per user holds that user's connection ids. Add writes to the hash and then the
 * user set, while Remove reads the client back, shrinks the user set and then deletes the hash
 * entry. User events fire only when a user's set goes from empty to non-empty or back. List
 * queries return wrappers that read each client from the hash on first use. The async methods run
 * the synchronous code and return completed tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Extensions;
using Abp.RealTime;
using Newtonsoft.Json;
using StackExchange.Redis;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Communication;
using UiPath.Orchestrator.Core.Settings;

namespace UiPath.Orchestrator.Redis.RealTime
{
    public class RedisOnlineClientManager : IOnlineClientManager, ISingletonDependency
    {
        /// <summary>
        /// The placeholder takes the user's identifier string, giving one set key per user.
        /// </summary>
        private const string UsersSetNamespace = "Online::Users:{0}";
        private const string ConnectionsHashSetNamespace = "Online::Connections";

        private readonly TimeSpan _keysExpirationSpan;
        private readonly IRedisConnector _redisConnector;

        public RedisOnlineClientManager(IRedisConnector redisConnector, ISettingsProvider settingsProvider)
        {
            _redisConnector = redisConnector;
            // Only the per-user sets get this expiry, and each Add resets it; the connections hash
            // gets none here.
            _keysExpirationSpan = TimeSpan.FromDays(settingsProvider.ExpireOnlineClientKeyDays());
        }

        public event EventHandler<OnlineClientEventArgs> ClientConnected;

        public event EventHandler<OnlineClientEventArgs> ClientDisconnected;

        public event EventHandler<OnlineUserEventArgs> UserConnected;

        public event EventHandler<OnlineUserEventArgs> UserDisconnected;

        public virtual void Add(IOnlineClient client)
        {
            var serializedClient = JsonConvert.SerializeObject(client);

            _redisConnector.Database.HashSet(ConnectionsHashSetNamespace, client.ConnectionId, serializedClient);
            ClientConnected.InvokeSafely(this, new OnlineClientEventArgs(client));

            var userId = client.ToUserIdentifierOrNull();
            if (userId != null)
            {
                // This must be read before SetAdd, because after the add the set is never empty
                // and UserConnected could never fire.
                var wasOnline = IsOnline(userId);

                var setNamespace = GetUsersNamespace(userId);
                _redisConnector.Database.SetAdd(setNamespace, client.ConnectionId);
                _redisConnector.Database.KeyExpire(setNamespace, _keysExpirationSpan);

                if (!wasOnline)
                    UserConnected.InvokeSafely(this, new OnlineUserEventArgs(userId, client));
            }
        }

        public virtual bool Remove(string connectionId)
        {
            var client = GetByConnectionIdOrNull(connectionId);
            // An unknown connection id raises no events and changes nothing.
            if (client == null) return false;

            var userId = client.ToUserIdentifierOrNull();
            if (userId != null)
            {
                var setNamespace = GetUsersNamespace(userId);
                _redisConnector.Database.SetRemove(setNamespace, connectionId);

                // The check runs after SetRemove, so it sees only the remaining connections; a
                // user whose only connection this was has an empty set and gets UserDisconnected.
                if (!IsOnline(userId))
                    UserDisconnected.InvokeSafely(this, new OnlineUserEventArgs(userId, client));
            }

            _redisConnector.Database.HashDelete(ConnectionsHashSetNamespace, connectionId);
            ClientDisconnected.InvokeSafely(this, new OnlineClientEventArgs(client));

            return true;
        }

        public virtual IOnlineClient GetByConnectionIdOrNull(string connectionId)
        {
            var serializedClient = _redisConnector.Database.HashGet(ConnectionsHashSetNamespace, connectionId);

            if (!serializedClient.HasValue) return null;

            // The JSON is always read back as the concrete OnlineClient type, whatever type was
            // passed to Add.
            var client = JsonConvert.DeserializeObject<OnlineClient>(serializedClient);

            return client;
        }

        public virtual IReadOnlyList<IOnlineClient> GetAllClients()
        {
            // Only the hash field names are read here; client data is fetched later, one HashGet
            // per wrapper, so a connection removed in between yields a wrapper with null values.
            var connIds = _redisConnector.Database.HashKeys(ConnectionsHashSetNamespace).Select(value => value.ToString());

            return GetLazyListOfOnlineClients(connIds);
        }

        public virtual IReadOnlyList<IOnlineClient> GetAllByUserId(IUserIdentifier user)
        {
            var setNamespace = GetUsersNamespace(user.ToUserIdentifier());
            var connIds = _redisConnector.Database.SetMembers(setNamespace).Select(value => value.ToString());

            return GetLazyListOfOnlineClients(connIds);
        }

        public Task AddAsync(IOnlineClient client)
        {
            Add(client);
            return Task.CompletedTask;
        }

        public Task<bool> RemoveAsync(string connectionId) => Task.FromResult(Remove(connectionId));

        public Task<IOnlineClient> GetByConnectionIdOrNullAsync(string connectionId) => Task.FromResult(GetByConnectionIdOrNull(connectionId));

        public Task<IReadOnlyList<IOnlineClient>> GetAllClientsAsync() => Task.FromResult(GetAllClients());

        public Task<IReadOnlyList<IOnlineClient>> GetAllByUserIdAsync(IUserIdentifier user) => Task.FromResult(GetAllByUserId(user));

        private static string GetUsersNamespace(UserIdentifier userId)
        {
            return string.Format(UsersSetNamespace, userId.ToUserIdentifierString());
        }

        /// <summary>
        /// Each wrapper gets GetByConnectionIdOrNull as its load function and calls it only when
        /// first read.
        /// </summary>
        private IReadOnlyList<IOnlineClient> GetLazyListOfOnlineClients(IEnumerable<string> connectionIds)
        {
            return connectionIds
                .Select(connectionId =>
                    new OnlineClientLazyWrapper(connectionId, GetByConnectionIdOrNull)
                )
                .ToList();
        }

        private bool IsOnline(UserIdentifier user)
        {
            var setNamespace = GetUsersNamespace(user);
            // Redis reports a length of zero for a missing key, so an expired or never-created set
            // counts as offline.
            return _redisConnector.Database.SetLength(setNamespace) > 0L;
        }
    }
}
