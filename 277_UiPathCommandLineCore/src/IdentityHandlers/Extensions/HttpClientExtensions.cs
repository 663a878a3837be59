using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.CommandLine.Core.Clients;
using UiPath.CommandLine.Core.IdentityHandlers.Exceptions;
using UiPath.CommandLine.Core.IdentityHandlers.Utils;

namespace UiPath.CommandLine.Core.IdentityHandlers.Extensions
{
    /// <summary>
    /// The token requests of the sign-in flows, and the folder header of the server's client.
    /// </summary>
    public static class HttpClientExtensions
    {
        private const string AuthenticatePath = "api/Account/Authenticate";

        /// <summary>
        /// Client credentials grant at the identity service's token endpoint.
        /// </summary>
        public static Task<JObject> GetAccessTokenWithExternalApp(this HttpClient httpClient, IdentityConfiguration configuration, CancellationToken cancellationToken = default)
            => PostTokenRequest(httpClient, configuration.IdentityServiceUrl.AsConnectToken(), new Dictionary<string, string>
            {
                ["grant_type"] = "client_credentials",
                ["client_id"] = configuration.ClientId,
                ["client_secret"] = configuration.ClientSecret,
                ["scope"] = configuration.Scopes,
            }, cancellationToken);

        /// <summary>
        /// Refresh token grant at the identity service's OAuth token endpoint.
        /// </summary>
        public static Task<JObject> GetAccessTokenWithRefreshToken(this HttpClient httpClient, IdentityConfiguration configuration, CancellationToken cancellationToken = default)
            => PostTokenRequest(httpClient, configuration.IdentityServiceUrl.AsOauthToken(), new Dictionary<string, string>
            {
                ["grant_type"] = "refresh_token",
                ["client_id"] = configuration.ClientId,
                ["refresh_token"] = configuration.RefreshToken,
            }, cancellationToken);

        /// <summary>
        /// Signs in with the tenant, user name and password; gives the token that the server
        /// returns as its result.
        /// </summary>
        public static async Task<string> GetAccessTokenWithUsernamePassword(this HttpClient httpClient, IdentityConfiguration configuration, CancellationToken cancellationToken = default)
        {
            var body = JsonConvert.SerializeObject(new
            {
                tenancyName = configuration.TenantName,
                usernameOrEmailAddress = configuration.Username,
                password = configuration.Password,
            });
            var response = await httpClient.PostAsync(AuthenticatePath, new StringContent(body, Encoding.UTF8, "application/json"), cancellationToken);
            var content = await response.Content.ReadAsStringAsync(cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                throw new AccessTokenFetchException($"Authentication failed ({(int)response.StatusCode} {response.StatusCode}): {content}");
            }

            return JObject.Parse(content).Value<string>("result");
        }

        public static HttpClient AddFolderPathHeader(this HttpClient httpClient, string folderPath)
            => httpClient.AddHeader(OrchestratorClientConstants.FolderPath, folderPath);

        /// <summary>
        /// Adds a header that every later request of this client carries.
        /// </summary>
        public static HttpClient AddHeader(this HttpClient httpClient, string name, string value)
        {
            httpClient.DefaultRequestHeaders.Add(name, value);
            return httpClient;
        }

        private static async Task<JObject> PostTokenRequest(HttpClient httpClient, string url, Dictionary<string, string> form, CancellationToken cancellationToken)
        {
            var response = await httpClient.PostAsync(url, new FormUrlEncodedContent(form), cancellationToken);
            var content = await response.Content.ReadAsStringAsync(cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                throw new AccessTokenFetchException($"The access token could not be fetched from {url} ({(int)response.StatusCode} {response.StatusCode}): {content}");
            }

            return JObject.Parse(content);
        }
    }
}
