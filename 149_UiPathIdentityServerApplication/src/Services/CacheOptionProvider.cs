/*
 * Builds one distributed cache entry options object at construction, with a sliding expiration
 * taken from the load balancer settings, or 600 seconds when that section or value is missing. The
 * same instance is returned to every caller.
 */
using System;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Settings;

namespace UiPath.IdentityServer.Application.Services
{
    public class CacheOptionProvider: ICacheOptionProvider
    {
        private readonly DistributedCacheEntryOptions _cacheOption;
        public CacheOptionProvider(IOptions<AppSettings> settings)
        {
            _cacheOption = new DistributedCacheEntryOptions()
            {
                SlidingExpiration = TimeSpan.FromSeconds(settings.Value.LoadBalancerSettings?.SlidingExpirationTimeInSeconds ?? 600),
            };
        }
        public DistributedCacheEntryOptions GetCacheOptions()
        {
            return _cacheOption;
        }
    }
}
