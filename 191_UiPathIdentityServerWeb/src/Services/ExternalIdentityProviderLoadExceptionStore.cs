/*
 * Keeps the latest map from external identity provider scheme to load error message. The map lives
 * either in a distributed cache under one fixed key or in a static dictionary shared by all
 * instances in the process. The UseRedis setting picks the store on each call, so a writer and a
 * reader meet only when both see the same setting. Set replaces the whole map; Get looks up one
 * scheme and returns null when the scheme has no entry.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Web.Services.Abstractions;
using Microsoft.Extensions.Options;

namespace UiPath.IdentityServer.Web.Services
{
    public class ExternalIdentityProviderLoadExceptionStore : IExternalIdentityProviderLoadExceptionStore
    {
        /// <summary>
        /// Static, so a map set through one instance is what every other instance in the process
        /// reads.
        /// </summary>
        private static Dictionary<string, string> _memoryStore = new Dictionary<string, string>();
        private readonly AppSettings _settings;
        private readonly ICustomDistributedCache _cache;

        public ExternalIdentityProviderLoadExceptionStore(IOptions<AppSettings> settings, ICustomDistributedCache cache)
        {
            _settings = settings.Value;
            _cache = cache;
        }

        public async Task<string> GetProvidersLoadExceptionsAsync(string idpScheme)
        {
            string result;
            Dictionary<string, string> exceptions;
            if (_settings.LoadBalancerSettings.UseRedis)
            {
                exceptions = await _cache.GetAsync<Dictionary<string, string>>(
                    "IdpLoadErrors",
                    () => Task.FromResult(new Dictionary<string, string>()));
            }
            else
            {
                exceptions = _memoryStore;
            }

            // TryGetValue leaves result null when the scheme is absent, so a missing entry reads
            // as "no error".
            exceptions.TryGetValue(idpScheme, out result);

            return result;
        }

        public async Task SetProviderExceptionAsync(Dictionary<string, string> exceptions)
        {
            if (_settings.LoadBalancerSettings.UseRedis)
            {
                await _cache.SetPermanentAsync("IdpLoadErrors",
                    exceptions);
            }
            else
            {
                // Keeps the caller's dictionary reference itself, so later changes the caller
                // makes to it show up in reads.
                _memoryStore = exceptions;
            }
        }
    }
}
