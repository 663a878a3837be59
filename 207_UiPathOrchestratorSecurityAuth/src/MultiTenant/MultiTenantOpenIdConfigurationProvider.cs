/*
 * Keeps one OpenID Connect configuration manager per authority string. Each manager is created on
 * the first GetConfigurationAsync call for its authority and reused after that, so each one
 * fetches and caches its own discovery document. RequestRefresh only acts on authorities that were
 * already requested and ignores unknown or blank ones. All managers share one static HttpClient.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using static System.StringComparison;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Protocols;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;

namespace UiPath.Orchestrator.Security.Auth.MultiTenant
{
    public class MultiTenantOpenIdConfigurationProvider : IMultiTenantOpenIdConfigurationProvider
    {
        /// <summary>
        /// Keyed by the exact authority string, so values that differ only in case or in a trailing
        /// slash get separate managers.
        /// </summary>
        private readonly ConcurrentDictionary<string, IConfigurationManager<OpenIdConnectConfiguration>>
            _configurationManagers =
                new ConcurrentDictionary<string, IConfigurationManager<OpenIdConnectConfiguration>>();

        /// <summary>
        /// Shared by every manager: requests time out after one minute, and response bodies over 10
        /// MB are refused.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient
        {
            Timeout = TimeSpan.FromMinutes(1),
            MaxResponseContentBufferSize = 1024 * 1024 * 10
        };

        public MultiTenantOpenIdConfigurationProvider()
        {
        }

        public static MultiTenantOpenIdConfigurationProvider Instance { get; } =
            new MultiTenantOpenIdConfigurationProvider();

        public void RequestRefresh(string authority)
        {
            if (string.IsNullOrWhiteSpace(authority))
            {
                return;
            }

            if (_configurationManagers.TryGetValue(authority, out var configurationManager))
            {
                configurationManager.RequestRefresh();
            }
        }

        public Task<OpenIdConnectConfiguration> GetConfigurationAsync(string authority,
            CancellationToken cancellationToken)
        {
            // Under contention GetOrAdd may run the factory more than once, but only one manager
            // is stored. An empty authority makes the factory throw ArgumentException.
            return _configurationManagers.GetOrAdd(authority, BuildConfigurationManager)
                .GetConfigurationAsync(cancellationToken);
        }

        private ConfigurationManager<OpenIdConnectConfiguration> BuildConfigurationManager(string authority)
        {
            if (string.IsNullOrEmpty(authority))
            {
                throw new ArgumentException("Authority can't be empty");
            }

            // Example: authority "a" or "a/" both become "a/.well-known/openid-configuration",
            // because the slash is added only when it is missing.
            string metaAddress = authority;
            if (!metaAddress.EndsWith("/", Ordinal))
            {
                metaAddress += "/";
            }

            metaAddress += ".well-known/openid-configuration";

            var httpRetriever = new HttpDocumentRetriever(_httpClient);

            return new ConfigurationManager<OpenIdConnectConfiguration>(
                metaAddress,
                new OpenIdConnectConfigurationRetriever(),
                httpRetriever);
        }
    }
}
