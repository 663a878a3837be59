/*
 * Gets an OAuth2 client-credentials access token. Each call reads the issuer's discovery document
 * to find the token endpoint. It then asks that endpoint for a token with the configured client
 * id, secret and scope, and throws if either step fails.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using IdentityModel.Client;

namespace Notification.Common.Client.Authentication
{
    public class AuthenticationService : IAuthenticationService
    {
        private readonly HttpClient _httpClient;
        private readonly string _clientId;
        private readonly string _clientSecret;
        private readonly string _tokenIssuer;
        private readonly string _scope;

        /// <summary>
        /// The scope defaults to an empty string, so no particular scope is requested unless a
        /// caller supplies one.
        /// </summary>
        public AuthenticationService(HttpClient httpClient, string clientId, string clientSecret, string tokenIssuer,
            string scope = "")
        {
            _httpClient = httpClient;
            _clientId = clientId;
            _clientSecret = clientSecret;
            _tokenIssuer = tokenIssuer;
            _scope = scope;
        }

        public async Task<string> GetAccessTokenAsync()
        {
            // Nothing here caches the discovery document or the token, so every call makes both
            // network requests again.
            var discoveryDocumentResponse = await _httpClient.GetDiscoveryDocumentAsync(_tokenIssuer);
            if (discoveryDocumentResponse.IsError)
            {
                // Rethrows the exception the library captured when there is one; otherwise it
                // wraps the error text in a plain Exception.
                throw discoveryDocumentResponse.Exception ?? new Exception(discoveryDocumentResponse.Error);
            }

            var tokenResponse = await _httpClient.RequestClientCredentialsTokenAsync(new ClientCredentialsTokenRequest
            {
                Address = discoveryDocumentResponse.TokenEndpoint,
                ClientId = _clientId,
                ClientSecret = _clientSecret,
                Scope = _scope
            });

            if (tokenResponse.IsError)
            {
                throw tokenResponse.Exception ?? new Exception(tokenResponse.Error);
            }

            return tokenResponse.AccessToken;
        }
    }
}
