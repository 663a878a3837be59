/*
 * Keeps authentication tickets in the distributed cache so the cookie carries only a key.
 * StoreAsync creates a new key and writes the ticket through RenewAsync, while RetrieveAsync and
 * RemoveAsync read and delete by that key. Any instance that shares the cache can therefore
 * resolve the same session.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Logging;

namespace UiPath.IdentityServer.Web.Extensions.Configuration
{
    public class DistributedCacheTicketStore : ITicketStore
    {
        private const string KeyPrefix = "AuthSessionStore-";

        private readonly IDistributedCache _cache;
        private readonly ILogger<DistributedCacheTicketStore> _logger;
        private readonly int _expireInHours = 2;

        public DistributedCacheTicketStore(
            IDistributedCache distributedCache,
            ILogger<DistributedCacheTicketStore> logger)
        {
            _cache = distributedCache;
            _logger = logger;
        }

        public async Task<string> StoreAsync(AuthenticationTicket ticket)
        {
            // Keys are "AuthSessionStore-" followed by a new GUID, so each store call creates a
            // separate entry.
            var key = $"{KeyPrefix}{Guid.NewGuid()}";
            await RenewAsync(key, ticket);
            return key;
        }

        public async Task RenewAsync(string key, AuthenticationTicket ticket)
        {
            var options = new DistributedCacheEntryOptions();

            // An explicit ticket expiry becomes an absolute cache expiry. Without one, the entry
            // uses a sliding window and is dropped after two hours without a read.
            var expiresUtc = ticket.Properties.ExpiresUtc;
            if (expiresUtc.HasValue)
            {
                options.SetAbsoluteExpiration(expiresUtc.Value);
            }
            else
            {
                options.SetSlidingExpiration(TimeSpan.FromHours(_expireInHours));
            }

            // The serialized ticket bytes overwrite whatever is stored under the key, which is how
            // a renewal replaces the older ticket.
            var ticketSerializer = new TicketSerializer();
            var ticketByte = ticketSerializer.Serialize(ticket);
            await _cache.SetAsync(key, ticketByte, options);
            _logger.LogInformation("Success store auth cookie: key {key} length {length}", key, ticketByte.Length);
        }

        public async Task<AuthenticationTicket> RetrieveAsync(string key)
        {
            var ticketByte = await _cache.GetAsync(key);
            // A missing or empty entry, for example after the cache has expired or evicted it,
            // yields null instead of an exception.
            if (ticketByte == null || ticketByte.Length == 0)
            {
                _logger.LogError("Failed to retrieve auth cookie {key}", key);
                return null;
            }

            var ticketSerializer = new TicketSerializer();
            var ticket = ticketSerializer.Deserialize(ticketByte);
            _logger.LogInformation("Success retrieve auth cookie {key}", key);
            return ticket;
        }

        public async Task RemoveAsync(string key)
        {
            await _cache.RemoveAsync(key);
        }
    }
}
