/*
 * Sends AiFabric requests with Zipkin trace headers and the caller's tenant and user, routed by
 * URL. A request under the configured organization URI is split into route segments, query pairs
 * and filtered headers, then handed to a delegate picked by HTTP method name. Any other URI is
 * copied into a new request with account, tenant key and user headers and sent through the inner
 * HttpClient. Responses are then checked: 401 throws AiFabricInternalException, success and 404
 * are returned, and anything else becomes an HttpOperationException built by GetExceptionAsync.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Rest;
using Newtonsoft.Json;
using UiPath.Orchestrator.AiFabric.Configuration;
using UiPath.Orchestrator.AiFabric.Model;
using UiPath.Orchestrator.AiFabric.Services;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Services.ClientAuthenticationModule;
using Castle.Core.Logging;

namespace UiPath.Orchestrator.AiFabric
{
    /// <summary>
    /// used to call self-hosted AiFabric services
    /// </summary>
    public partial class AiFabricHttpClient : HttpClient
    {
        private const string XB3TraceIdHeader = "X-B3-TraceId";
        private const string XB3SpanIdHeader = "X-B3-SpanId";
        private const string UserIdHeader = "user-id";
        private const string ServiceName = "aifabric_";

        private static readonly string[] FilteredHeaders = { "account-id", "tenant-id", "user-id" };
        private readonly HttpClient _httpClient;

        private readonly UiPathHttpClient _uiPathHttpClient;
        private readonly AiFabricConfig _config;
        private readonly IAiFabricService _service;
        private readonly ILogger _logger;

        private readonly Dictionary<string, HttpMethod> _httpMethods;

        public AiFabricHttpClient(AiFabricConfig config, IAiFabricService service, ILogger logger)
            : this(InitUiPathHttpClient(config), config, service, logger)
        {
        }

        public override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Every request gets a new trace id
            var zip = NewZipkinId();
            request.Headers.Add(XB3TraceIdHeader, zip);

            // 16 chars for SpanId
            var span = NewZipkinId().Substring(0, 16);
            // A GUID in "N" format has 32 hex characters, so the span id is the first 16
            // characters of a second, independent id.
            request.Headers.Add(XB3SpanIdHeader, span);

            // Tenant and user are looked up on every send, before routing, because both branches
            // put the user key on the outgoing request.
            var tenant = await _service.GetTenantNameAsync();
            var user = await _service.GetUserAsync();

            HttpResponseMessage response;
            var uri = request.RequestUri.ToString();
            if (uri.StartsWith(_config.OrganizationUri.ToString(), StringComparison.InvariantCultureIgnoreCase)) // public cloud
            {
                // Strips the organization prefix plus one separator character; e.g. organization
                // URI "A/" and request "A/p/q?x=1" leave "p/q?x=1", then "p/q" once the query is
                // cut, giving the segments "p" and "q".
                uri = uri.Remove(0, _config.OrganizationUri.ToString().TrimEnd('/').Length + 1);
                var queryStart = uri.IndexOf('?');
                if (queryStart > 0)
                {
                    uri = uri.Remove(queryStart);
                }

                var paths = uri.Split('/');

                // Incoming account, tenant and user headers are dropped so only the user id added
                // next reaches the endpoint; account and tenant travel as delegate arguments
                // instead.
                var headers = FilterHeaders(request).ToList();
                headers.Add(new KeyValuePair<string, string>(UserIdHeader, user.Key.ToString()));
                var method = request.Method.Method;
                // The handler is looked up by the method string such as "GET"; a method with no
                // entry in _httpMethods makes the indexer throw KeyNotFoundException.
                response = await _httpMethods[method](_service.GetAccountName(), tenant, headers, paths, GetQueryNameValuePairs(request), request.Content,
                    cancellationToken); // stateless api end
            }
            else // private cloud
            {
                var tenantKey = await _service.GetTenantKeyAsync();
                // The method, body and headers (including the trace ids) are carried over; account,
                // tenant and user headers are replaced with the values set here.
                var privateRequest = new HttpRequestMessage(request.Method, request.RequestUri) { Content = request.Content };
                foreach (var header in FilterHeaders(request))
                {
                    // TryAddWithoutValidation copies header values as they are, without the format
                    // checks that Add would run.
                    privateRequest.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                privateRequest.Headers.Add("account-id", "host");
                privateRequest.Headers.Add("tenant-id", tenantKey);
                privateRequest.Headers.Add(UserIdHeader, user.Key.ToString());
                response = await _httpClient.SendAsync(privateRequest, cancellationToken);
            }

            // Checked before the success test so a 401 never reaches the generic error path and
            // always surfaces as AiFabricInternalException.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                _logger.Error("Unable to get valid access token to call AI Fabric");

                throw new AiFabricInternalException(LocalizableMessage.Create("AiFabric_FailedToConnect", response.StatusCode.ToString())
                    .ToString(CultureInfo.InvariantCulture));
            }

            // A 404 is returned to the caller rather than thrown, leaving not-found handling to
            // whoever reads the response.
            if (response.IsSuccessStatusCode || response.StatusCode == HttpStatusCode.NotFound)
            {
                return response;
            }

            // Client errors keep their code while everything else, redirects included, is reported
            // as 502; e.g. 403 stays 403 but 500 or 503 becomes BadGateway.
            HttpStatusCode httpStatusCode = HttpStatusCode.BadGateway;
            if ((int)response.StatusCode >= 400 && (int)response.StatusCode < 500)
            {
                httpStatusCode = response.StatusCode;
            }

            throw await GetExceptionAsync(request, response, httpStatusCode);
        }

        public void Dispose()
        {
            try
            {
                // The UiPath client is disposed before base disposal, and any failure is logged
                // rather than rethrown.
                _uiPathHttpClient?.Dispose();
                base.Dispose();
            }
            catch(Exception ex)
            {
                _logger.Error("Encountered exception when disposing $AiFabricHttpClient", ex);
            }
        }

        // Parse the RequestUri into IEnumerable<KeyValuePair<string, string>>
        private static IEnumerable<KeyValuePair<string, string>> GetQueryNameValuePairs(HttpRequestMessage request)
        {
            // ParseQuery groups repeated keys, so "?a=1&a=2" yields two pairs with key "a", one
            // per value.
            foreach (var kvp in QueryHelpers.ParseQuery(request.RequestUri.Query))
            {
                foreach (var s in kvp.Value)
                {
                    yield return new KeyValuePair<string, string>(kvp.Key, s);
                }
            }
        }

        private static UiPathHttpClient InitUiPathHttpClient(AiFabricConfig config)
        {
            using var loggerFactory = new Microsoft.Extensions.Logging.LoggerFactory();
            // Builds a client against the organization URI that authenticates with the S2S client
            // id and secret from config, under the "aifabric_" service name.
            return new UiPathHttpClient(config.OrganizationUri,
                new UiPathClientCredentials(config.S2SClientId, config.S2SClientSecret), ServiceName,
                new Microsoft.Extensions.Logging.Logger<UiPathHttpClient>(loggerFactory), "AiFabric");
        }

        // A unique identifier that is used across different events originating from the same trace
        // 128-bit, lower-hex encoded
        private static string NewZipkinId()
        {
            return Guid.NewGuid().ToString("N", CultureInfo.InvariantCulture);
        }

        // Error logging
        private async Task<Exception> GetExceptionAsync(HttpRequestMessage requestMessage,
            HttpResponseMessage responseMessage, HttpStatusCode statusCode)
        {
            // Both bodies are read as strings up front so they can be stored in the exception
            // wrappers; a missing body becomes an empty string.
            string requestContent = requestMessage.Content != null
                ? await requestMessage.Content.ReadAsStringAsync() : string.Empty;
            var responseContent = responseMessage.Content != null ? await responseMessage.Content.ReadAsStringAsync() : string.Empty;

            var message = $"ML Operation returned an invalid status code '{responseMessage.StatusCode}'";
            try
            {
                // If the body is not JSON, or parses to null so that reading ResponseMessage
                // throws, the error is logged and the default status-code message is kept.
                message = JsonConvert.DeserializeObject<AiFabricErrorResponse>(responseContent).ResponseMessage;
            }
            catch(Exception ex)
            {
                _logger.Error("Cannot parse the error message", ex);
            }

            // The response's own status is overwritten with the mapped code, so the wrapped
            // response in the exception shows e.g. 502 instead of 500.
            responseMessage.StatusCode = statusCode;
            var ex1 = new HttpOperationException($"unexpected error: {message}")
            {
                Request = new HttpRequestMessageWrapper(requestMessage, requestContent),
                Response = new HttpResponseMessageWrapper(responseMessage, responseContent)
            };

            _logger.Error("Operation failed unexpectedly", ex1);

            return ex1;
        }

        private static IEnumerable<KeyValuePair<string, string>> FilterHeaders(HttpRequestMessage request)
        {
            foreach (var kvp in request.Headers)
            {
                if (!MatchAny(kvp.Key, FilteredHeaders))
                {
                    // Each value of a multi-valued header becomes its own pair, so the
                    // private-cloud branch re-adds them one by one.
                    foreach (string s in kvp.Value)
                    {
                        yield return new KeyValuePair<string, string>(kvp.Key, s);
                    }
                }
            }
        }

        /// <summary>
        /// Header names compare case-insensitively, so "Tenant-Id" is filtered out too.
        /// </summary>
        private static bool MatchAny(string target, params string[] candidates)
        {
            return candidates.Any(st => st.Equals(target, StringComparison.OrdinalIgnoreCase));
        }

        #region Nested types

        /// <summary>
        /// Signature shared by the per-method handlers stored in _httpMethods: account and tenant,
        /// extra headers, URI path segments, query pairs, body and cancellation token.
        /// </summary>
        private delegate Task<HttpResponseMessage> HttpMethod(
            string account,
            string tenant,
            IEnumerable<KeyValuePair<string, string>> additionalHeaders,
            IEnumerable<string> routeParameters,
            IEnumerable<KeyValuePair<string, string>> queryParameters,
            HttpContent content,
            CancellationToken cancellationToken
        );

        #endregion
    }
}
