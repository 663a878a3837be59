/*
 * Presents an online client known only by its connection id and defers loading the rest through
 * the supplied function, called with that id on first property access. When the load yields null,
 * each member falls back: ids and address become null, the connect time becomes the current UTC
 * time, and writes through the indexer are dropped.
 */
using System;
using System.Collections.Generic;
using Abp.RealTime;

namespace UiPath.Orchestrator.Redis.RealTime
{
    [Serializable]
    public class OnlineClientLazyWrapper : IOnlineClient
    {
        public string ConnectionId { get; }

        public string IpAddress => _client.Value?.IpAddress;

        private readonly Lazy<IOnlineClient> _client;

        public int? TenantId => _client.Value?.TenantId;

        public long? UserId => _client.Value?.UserId;

        public DateTime ConnectTime => _client.Value?.ConnectTime ?? DateTime.UtcNow;

        /// <summary>
        /// When no client is loaded, each read returns a new empty dictionary, so entries added to
        /// it are lost.
        /// </summary>
        public Dictionary<string, object> Properties => (Dictionary<string, object>) _client.Value?.Properties ?? new Dictionary<string, object>();

        public object this[string key]
        {
            get { return _client.Value?.Properties[key]; }
            set
            {
                if (_client.Value != null) _client.Value.Properties[key] = value;
            }
        }

        public OnlineClientLazyWrapper(string connectionId, Func<string, IOnlineClient> clientLoadFunc)
        {
            this.ConnectionId = connectionId;
            _client = new Lazy<IOnlineClient>(() => clientLoadFunc(connectionId));
        }
    }
}
