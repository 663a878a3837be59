/*
 * Sends the licensing HTTP calls: activation as PUT, deactivation as DELETE and allocation as
 * POST. Each call serializes a request model to UTF-8 JSON through SerializeContent. It then goes
 * through RequestAsync, which gets a client from the injected provider, sends the request, passes
 * the response to HttpStatusInterpreter and reads the body. The typed overload deserializes that
 * body, and the caller takes the one string field it needs. The bundle list fixed at construction
 * goes into every activation payload. Exceptions during sending that are not LicenseException are
 * logged and rethrown as ServerCommunicationException.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Licensing.Library.Core.Exceptions;
using UiPath.Licensing.Library.Core.Models;
using UiPath.Licensing.Library.Core.Utilities;

namespace UiPath.Licensing.Library.Core
{
    internal class LicenseClient : ILicenseClient
    {
        private readonly IHttpClientProvider _clientProvider;
        /// <summary>
        /// Copied into SupportedBundles on every activation request. LicenseLibrary passes an empty
        /// list here when bundles are ignored.
        /// </summary>
        private readonly List<string> _supportedBundles;
        private readonly ILicenseLibraryLogger _logger;

        public LicenseClient(IHttpClientProvider clientProvider, List<string> supportedBundles,
            ILicenseLibraryLogger logger)
        {
            _clientProvider = clientProvider;
            _supportedBundles = supportedBundles;
            _logger = logger;
        }

        public Task<string> ActivateAsync(string serviceUrl, string code,
            IDictionary<string, string> licensingModelData, string email = null,
            IDictionary<string, string> metadata = null, ProxySettings proxySettings = null,
            string supportedSubscriptionCodesRegex = null,
            CancellationToken ct = default)
        {
            // Activation is a PUT to /api/license/activation, and the result is the activationData
            // string from the reply.
            return ActivateInternalAsync(serviceUrl, HttpMethod.Put, code, licensingModelData, email, metadata,
                proxySettings, supportedSubscriptionCodesRegex, ct);
        }

        public async Task DeactivateAsync(string serviceUrl, string code, IDictionary<string, string> licensingModelData,
            string email = null, IDictionary<string, string> metadata = null,
            ProxySettings proxySettings = null, CancellationToken ct = default)
        {
            var payload =
                SerializeContent(new DeactivationByActivationIdRequest
                {
                    LicenseCode = code, LicensingModelData = licensingModelData, Metadata = metadata
                });
            // A DELETE with a JSON body. The response body is read but not used; only the status
            // check matters.
            await RequestAsync($"{serviceUrl}/api/license/activation", HttpMethod.Delete, payload,
                proxySettings: proxySettings, ct: ct).ConfigureAwait(false);
        }

        public async Task<string> AllocateAsync(string serviceUrl, string email,
            LicenseAllocationRequest licenseAllocationRequest, ProxySettings proxySettings = null,
            CancellationToken ct = default)
        {
            var payload = SerializeContent(new AllocationRequest { Email = email });
            // Both parts of the request form the path. Product "A" with LicenseType "B" gives
            // {serviceUrl}/api/dso/A/license/B.
            var response = await RequestAsync<AllocationResponse>(
                    $"{serviceUrl}/api/dso/{licenseAllocationRequest.Product}/license/{licenseAllocationRequest.LicenseType}",
                    HttpMethod.Post, payload, proxySettings: proxySettings, ct: ct)
                .ConfigureAwait(false);
            return response.LicenseCode;
        }

        private async Task<string> ActivateInternalAsync(string serviceUrl, HttpMethod method, string code,
            IDictionary<string, string> licensingModelData, string email = null,
            IDictionary<string, string> metadata = null, ProxySettings proxySettings = null,
            string supportedSubscriptionCodesRegex = null, CancellationToken ct = default)
        {
            var payload = SerializeContent(new ActivationRequest
            {
                Email = email,
                LicenseCode = code,
                LicensingModelData = licensingModelData,
                Metadata = metadata,
                SupportedBundles = _supportedBundles,
                SupportedSubscriptionCodesRegex = supportedSubscriptionCodesRegex
            });
            var response = await RequestAsync<ActivationResponse>($"{serviceUrl}/api/license/activation", method,
                    payload, proxySettings: proxySettings, ct: ct)
                .ConfigureAwait(false);
            return response.ActivationData;
        }

        /// <summary>
        /// Returns default (null) for a null or empty body, without calling the deserializer.
        /// Otherwise it deserializes with Newtonsoft's default settings.
        /// </summary>
        private async Task<T> RequestAsync<T>(string serviceUrl, HttpMethod method,
            HttpContent content, Dictionary<string, string> headers = null,
            ProxySettings proxySettings = null, CancellationToken ct = default)
            where T : class
        {
            var responseString = await RequestAsync(serviceUrl, method, content, headers, proxySettings, ct)
                .ConfigureAwait(false);
            return !string.IsNullOrEmpty(responseString) ? JsonConvert.DeserializeObject<T>(responseString) : default;
        }

        private async Task<string> RequestAsync(string serviceUrl, HttpMethod method,
            HttpContent content, Dictionary<string, string> headers = null,
            ProxySettings proxySettings = null, CancellationToken ct = default)
        {
            // Disposing the request at the end also disposes the content passed in, so each
            // HttpContent serves one call only.
            using var request = new HttpRequestMessage(method, serviceUrl) { Content = content };
            if (headers != null)
            {
                foreach (var header in headers)
                {
                    // Added to the request headers, not the content headers.
                    request.Headers.Add(header.Key, header.Value);
                }
            }

            HttpResponseMessage response = null;
            HttpClient httpClient = null;
            try
            {
                // A fresh HttpClient is built for each call from proxySettings. The finally block
                // disposes it together with the response.
                httpClient = _clientProvider.Client(proxySettings);
                response = await httpClient.SendAsync(request, ct).ConfigureAwait(false);
                // The status check runs before the body is read. A rejected response throws out of
                // here, and the finally block still disposes it.
                await HttpStatusInterpreter.EnsureSuccessStatusCodeAsync(response, _logger);
                // The body must be read here, before the finally block disposes the response.
                return response.Content != null ? await response.Content.ReadAsStringAsync() : null;
            }
            catch (Exception ex) when (ex is not LicenseException)
            {
                // LicenseException passes through untouched. Any other exception is logged and
                // wrapped with the request, and that includes an OperationCanceledException from
                // ct.
                _logger.Error("Unexpected exception:", ex);
                throw new ServerCommunicationException(ex, request);
            }
            finally
            {
                response?.Dispose();
                httpClient?.Dispose();
            }
        }

        /// <summary>
        /// Serializes with default Newtonsoft settings and the JsonProperty names of the model,
        /// sent as UTF-8 application/json.
        /// </summary>
        protected static StringContent SerializeContent<T>(T payload)
        {
            return new StringContent(JsonConvert.SerializeObject(payload), Encoding.UTF8, "application/json");
        }
    }
}
