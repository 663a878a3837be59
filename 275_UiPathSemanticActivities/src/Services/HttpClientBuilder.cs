/*
 * Builds and caches the named HTTP clients used to reach the semantic server, each stamped with
 * identifying default headers (user id, user name, assembly version, session id, consumer and
 * optional operation id and build version). Create keeps one client per name in a concurrent map,
 * while CreateTransient builds a fresh one that is never stored. The Set methods first change the
 * builder's state, which every later client reads through GetDefaultRequestHeaders, and then
 * rewrite the header on every cached client. Whether clients get a fixed base address or resolve
 * relative URIs at send time depends on the locator's UsesConfigService flag.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Extensions;


namespace UiPath.Semantic.Activities.Services
{
	internal class HttpClientBuilder : IHttpClientBuilder
    {
        /// <summary>
        /// Lazily filled by Version. The version header reads it through that getter.
        /// </summary>
        private static string s_version;
        private readonly IUserIdService _userIdService;
        private readonly IUserIdentityProvider _userIdentityProvider;
        private readonly ISemanticServerLocatorService _semanticServerLocatorService;
        private readonly ConcurrentDictionary<string, IHttpClient> _httpClients = new ConcurrentDictionary<string, IHttpClient>();
        /// <summary>
        /// A new GUID per builder instance, so every client from the same builder sends the same
        /// session id.
        /// </summary>
        private readonly string _sessionId;
        private readonly string _userName;
        private readonly EnvironmentVersion _environment;
        private string _operationId;
        private string _buildVersion;
        private string _consumer;

        public HttpClientBuilder(
            IUserIdService userIdService,
            IConfigService configService,
            IUserIdentityProvider userIdentityProvider,
            ISemanticServerLocatorService semanticServerLocatorService)
        {
            _userIdService = userIdService;
            _userIdentityProvider = userIdentityProvider;
            _semanticServerLocatorService = semanticServerLocatorService;

            _sessionId = Guid.NewGuid().ToString();
            // Resolved once at construction; the header carries this ToBase64 form rather than the
            // raw account name.
            _userName = GetUserName().ToBase64();
            _environment = configService.Get().Settings.Environment;
        }

        public static string Version => s_version ?? (s_version = typeof(HttpClientBuilder).Assembly.GetName().Version.ToString());

        public string SemanticProxyServer => HttpClientUtils.GetProxyUrl(_environment);

        /// <summary>
        /// Cached by name: later calls with the same name get the same client, and the Set methods
        /// can update its headers.
        /// </summary>
        public IHttpClient Create(string name) =>
            _httpClients.GetOrAdd(name, CreateInternal);

        /// <summary>
        /// Not added to the cache, so later SetOperationId, SetBuildVersion or SetConsumer calls
        /// never reach this client.
        /// </summary>
        public IHttpClient CreateTransient(string name) =>
            CreateInternal(name);

        /// <summary>
        /// Reads the current state on each call, so a client built after a Set call starts with the
        /// new values. Operation id and build version are left out while blank, and the consumer
        /// falls back to "CLIPBOARD-AI" while unset.
        /// </summary>
        public Dictionary<string, string> GetDefaultRequestHeaders()
        {
            string id = _userIdService.GetId();
            var headers = new Dictionary<string, string>
            {
                ["X-UIPATH-SEMANTIC-USER-ID"] = id,
                ["X-UIPATH-SEMANTIC-WUSER"] = _userName,
                ["X-UIPATH-SEMANTIC-VERSION"] = Version,
                ["X-UIPATH-SEMANTIC-SESSION-ID"] = _sessionId,
                ["X-UIPATH-SEMANTIC-CONSUMER"] = _consumer ?? "CLIPBOARD-AI",
            };

            if (!string.IsNullOrWhiteSpace(_operationId))
            {
                headers["X-UIPATH-SEMANTIC-OPERATION-ID"] = _operationId;
            }

            if (!string.IsNullOrWhiteSpace(_buildVersion))
            {
                headers["X-UIPATH-SEMANTIC_BUILD-VERSION"] = _buildVersion;
            }

            return headers;
        }

        /// <summary>
        /// Returns a string such as "Bearer abc", or null when there is no identity provider or the
        /// token is blank.
        /// </summary>
        public async Task<string> GetAuthorizationHeaderValueAsync()
        {
            if (_userIdentityProvider == null)
            {
                return null;
            }

            string accessToken = await _userIdentityProvider.GetAccessTokenAsync(CancellationToken.None);
            
            if (string.IsNullOrWhiteSpace(accessToken))
            {
                return null;
            }

            return new AuthenticationHeaderValue("Bearer", accessToken).ToString();
        }

        public void SetOperationId(string id)
        {
            _operationId = id;
            UpdateDefaultHeaders(
                headers =>
                {
                    // HttpHeaders.Add appends to an existing header, so the old value is removed
                    // first to replace rather than accumulate it.
                    headers.Remove("X-UIPATH-SEMANTIC-OPERATION-ID");
                    headers.Add("X-UIPATH-SEMANTIC-OPERATION-ID", _operationId);
                });
        }

        public string GetOperationId() => _operationId;

        public string GetSessionId() => _sessionId;

        public void SetBuildVersion(string buildVersion)
        {
            _buildVersion = buildVersion;

            // A blank build version returns early: cached clients keep any earlier header, and
            // only clients built later leave it out.
            if(string.IsNullOrWhiteSpace(_buildVersion))
            {
                return;
            }

            UpdateDefaultHeaders(
                headers =>
                {
                    headers.Remove("X-UIPATH-SEMANTIC_BUILD-VERSION");
                    headers.Add("X-UIPATH-SEMANTIC_BUILD-VERSION", _buildVersion);
                });
        }

        public void SetConsumer(string consumer)
        {
            _consumer = consumer;
            UpdateDefaultHeaders(
                headers =>
                {
                    headers.Remove("X-UIPATH-SEMANTIC-CONSUMER");
                    // Sends the argument itself; only clients built later see the "CLIPBOARD-AI"
                    // fallback when it is null.
                    headers.Add("X-UIPATH-SEMANTIC-CONSUMER", consumer);
                });
        }

        /// <summary>
        /// With a configuration-based locator the client gets a fixed base address and the wrapper
        /// gets no locator; otherwise there is no base address and the wrapper asks the locator for
        /// the server URL on each relative request.
        /// </summary>
        public IHttpClient CreateInternal(string name) => new HttpClientWrapper(
            GetHttpClient(name),
            _userIdentityProvider,
            _semanticServerLocatorService.UsesConfigService
              ? null // SemanticServerLocator is a configuration identifier
              : _semanticServerLocatorService); // SemanticServerLocator is an endpoint
        
        private HttpClient GetHttpClient(string name)
        {
            // pass the environment only if configuration file identified
            var httpClient = HttpClientUtils.CreateHttpClient(
                _semanticServerLocatorService.UsesConfigService
                  ? _environment
                  : (EnvironmentVersion?)null);

            foreach (KeyValuePair<string, string> headerInfo in GetDefaultRequestHeaders())
            {
                httpClient.DefaultRequestHeaders.Add(headerInfo.Key, headerInfo.Value);
            }

            return httpClient;
        }

        private void UpdateDefaultHeaders(Action<HttpRequestHeaders> headersAction)
        {
            // Only cached clients are visited; transient ones are not in the map.
            foreach (KeyValuePair<string, IHttpClient> client in _httpClients)
            {
                HttpRequestHeaders defaultHeaders =
                  (client.Value as HttpClientWrapper)?.Client.DefaultRequestHeaders;

                if (defaultHeaders != null)
                {
                    headersAction(defaultHeaders);
                }
            }
        }

        private static string GetUserName()
        {
            try
            {
                return ((ClaimsIdentity)WindowsIdentity.GetCurrent()).Name;
            }
            catch (Exception ex)
            {
                ex.Trace(TraceEventType.Error);
                return Environment.UserDomainName + "\\" + Environment.UserName;
            }
        }
    }
}
