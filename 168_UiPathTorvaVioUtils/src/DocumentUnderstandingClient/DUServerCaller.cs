/*
 * Sends licensing, handwriting and document-upload calls to the Document Understanding service
 * over HTTP. Each public operation builds a JSON body, adds the version header and an optional
 * license header, and routes the request through the injected request handler, which finally
 * invokes the HttpClient. Calls that report pages go through CallInternal, whose replies must
 * carry a valid signature over the request nonce. The document upload goes through PostRequest,
 * which only checks for error statuses. A shared static client with an infinite timeout is used
 * unless a client is supplied, and each call enforces its own timeout through a linked
 * cancellation token.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UiPath.TorvaVio.Utils.DocumentUnderstandingClient
{
    internal sealed class DUServerCaller : IDocumentUnderstandingServerCaller
    {
        private const string ApiVersion = "0.1";
        /// <summary>
        /// Shared by every instance built with the five-argument constructor; its infinite timeout
        /// leaves all timing to the per-call token.
        /// </summary>
        private static readonly HttpClient s_httpClient;
        /// <summary>
        /// Per-call timeout used when callers pass null.
        /// </summary>
        private static readonly TimeSpan s_defaultTimeout = TimeSpan.FromSeconds(100); //sensible default
        private readonly string _apiUrl;
        private readonly string _saveDataUrl;
        private readonly string _apiKey;
        private readonly string _product;
        private readonly IRequestHandler _requestHandler;
        private readonly HttpClient _localClient;
        private readonly IDUServerAuthenticator _authenticator;

        /// <summary>
        /// Runs once before first use: it widens the allowed TLS protocols for the whole process
        /// and configures the shared client to send the version header and use default credentials,
        /// including for proxies.
        /// </summary>
        static DUServerCaller()
        {
            // Enables TLS 1.1 and TLS 1.2 in addition to the already allowed protocols.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11;

            s_httpClient = new HttpClient(new HttpClientHandler()
            {
                UseDefaultCredentials = true,
                DefaultProxyCredentials = CredentialCache.DefaultCredentials
            });

            s_httpClient.DefaultRequestHeaders.Clear();
            s_httpClient.DefaultRequestHeaders.Add("X-UIPATH-Version", ApiVersion);
            // Timeouts are applied per request through CancelAfter, so the client itself must
            // never cancel first.
            s_httpClient.Timeout = System.Threading.Timeout.InfiniteTimeSpan;
        }

        /// <summary>
        /// apiKey may be null or empty, in which case no license header is sent; every other
        /// argument must be non-null.
        /// </summary>
        public DUServerCaller(HttpClient client, IDUServerAuthenticator authenticator, string apiUrl, string apiKey, string product, IRequestHandler requestHandler)
        {
            Check.NotNull(client, nameof(client));
            Check.NotNull(authenticator, nameof(authenticator));
            Check.NotNull(apiUrl, nameof(apiUrl));
            Check.NotNull(product, nameof(product));
            Check.NotNull(requestHandler, nameof(requestHandler));

            _apiUrl = apiUrl;
            _saveDataUrl = BuildSaveDataUrl(apiUrl);
            _apiKey = apiKey;
            _product = product;
            _requestHandler = requestHandler;
            _authenticator = authenticator;

            _localClient = client;

            // An injected client has its default headers replaced with only the version header;
            // the shared client was already configured in the static constructor, so it is left as
            // is.
            if (_localClient != s_httpClient)
            {
                _localClient.DefaultRequestHeaders.Clear();
                _localClient.DefaultRequestHeaders.Add("X-UIPATH-Version", ApiVersion);
            }
        }

        /// <summary>
        /// Appends save_data to the API path after trimming one trailing slash, so a path of /v1/
        /// or /v1 both become /v1/save_data; the host and query of apiUrl are kept.
        /// </summary>
        private string BuildSaveDataUrl(string apiUrl)
        {
            var builder = new UriBuilder(apiUrl);
            builder.Path = builder.Path.TrimEnd('/') + "/save_data";
            return builder.Uri.ToString();
        }

        public DUServerCaller(
            IDUServerAuthenticator authenticator,
            string apiUrl,
            string apiKey,
            string product,
            IRequestHandler requestHandler)
            : this(s_httpClient, authenticator, apiUrl, apiKey, product, requestHandler)
        {
        }

        /// <summary>
        /// Reports pageCount pages through a signed call without handwriting data; nothing is
        /// returned on success, and a rejection or timeout throws DUApiException.
        /// </summary>
        public async Task CheckLicense(int pageCount, CancellationToken cancellationToken, TimeSpan? timeout = null)
        {
            Check.Positive(pageCount, nameof(pageCount));

            var request = new DURequest(_product, pageCount);
            await CallInternal(request, _apiUrl, cancellationToken, timeout).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns without sending anything when ShouldSendOriginalDocument rejects the endpoint or
        /// the file size.
        /// </summary>
        public async Task StoreOriginalDocument(string documentPath, CancellationToken token, TimeSpan? timeout = null)
        {
            Check.NotNull(documentPath, nameof(documentPath));
            // A missing file fails this check before any endpoint or size test runs.
            Check.Condition(File.Exists(documentPath), nameof(documentPath));

            var fileInfo = new FileInfo(documentPath);

            if (!ShouldSendOriginalDocument(_apiUrl, fileInfo.Length))
            {
                return;
            }

            var request = new DUOriginalDocumentRequest
            {
                OriginalDocument = ConvertFileToBase64(documentPath),
                OriginalDocumentExtension = fileInfo.Extension.TrimStart('.')
            };

            // The caller's token is not passed on, so only the timeout can end this upload, and
            // PostRequest swallows that cancellation, so a timed-out upload completes without
            // error.
            await PostRequest(request, _saveDataUrl, CancellationToken.None, timeout).ConfigureAwait(false);
        }

        private string ConvertFileToBase64(string documentPath)
        {
            return Convert.ToBase64String(File.ReadAllBytes(documentPath));
        }

        /// <summary>
        /// A case-insensitive substring test where a null endpoint yields false. For example, a
        /// 10,485,760-byte file passes, and one byte more does not.
        /// </summary>
        internal static bool ShouldSendOriginalDocument(string endpoint, long size)
        {
            string lowedCaseEndpoint = endpoint?.ToLower();

            return lowedCaseEndpoint != null &&
                lowedCaseEndpoint.Contains("uipath.com") && // Send original document only to uipath.com endpoints
                size <= 10 * 1024 * 1024; // Limit to 10MB
        }

        /// <summary>
        /// Sends all shreds with the page count in one signed call and returns the per-shred
        /// results; a reply without handwriting data yields an empty array, never null.
        /// </summary>
        public async Task<ShredResponse[]> ExtractHandwriting(int pageCount, IEnumerable<ShredRequest> handwritingShreds, CancellationToken cancellationToken, TimeSpan? timeout = null)
        {
            Check.Positive(pageCount, nameof(pageCount));
            Check.NotNull(handwritingShreds, nameof(handwritingShreds));
            // The shreds are copied to an array once here, so serialization sees a fixed set.
            var request = new DURequest(_product, pageCount)
            {
                Handwriting = new HandwritingRequest
                {
                    Shreds = handwritingShreds.ToArray()
                }
            };

            var result = await CallInternal(request, _apiUrl, cancellationToken, timeout).ConfigureAwait(false);
            return result?.Handwriting?.ShredResponses ?? Array.Empty<ShredResponse>();
        }

        /// <summary>
        /// Posts the upload body and throws DUApiException with the status, body and diagnostic
        /// headers on a non-success reply; a successful reply's body is ignored and no signature is
        /// checked.
        /// </summary>
        private async Task PostRequest(DUOriginalDocumentRequest request, string url, CancellationToken cancellationToken, TimeSpan? timeout)
        {
            string requestJson = JsonConvert.SerializeObject(request);
            using (var content = new StringContent(requestJson, Encoding.UTF8, "application/json"))
            using (var requestMessage = new HttpRequestMessage(HttpMethod.Post, url))
            using (var linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                try
                {
                    requestMessage.Content = content;
                    linkedTokenSource.CancelAfter(timeout ?? s_defaultTimeout);
                    if (!string.IsNullOrEmpty(_apiKey))
                    {
                        requestMessage.Headers.Add("X-UIPATH-License", _apiKey);
                    }

                    // The handler may add to the request; the lambda it receives does the real
                    // send with the linked token.
                    using (var response = await _requestHandler.HandleRequest(
                        requestMessage,
                        r => _localClient.SendAsync(r, linkedTokenSource.Token)).ConfigureAwait(false))
                    {
                        if (!response.IsSuccessStatusCode)
                        {
                            string errorResponseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                            // Request-Context is read with its appId= prefix removed and CF-RAY
                            // with its -OTP suffix removed; each is empty when its header is
                            // absent.
                            string appId = ResponseHeadersUtils.HandleHeadersProcessing(response.Headers, "Request-Context", ResponseHeadersUtils.AppIdPrefix, null);
                            string cfRay = ResponseHeadersUtils.HandleHeadersProcessing(response.Headers, "CF-RAY", null, ResponseHeadersUtils.CfRayOtpPostfix);
                            string errorMessage = string.Format(CultureInfo.CurrentCulture, "DocumentUnderstanding server returned {0} ({1}). Additional details: {2}. CF-RAY: {3}. AppId: {4}", (int)response.StatusCode, response.ReasonPhrase, errorResponseContent, cfRay, appId);
                            Trace.TraceError(errorMessage);
                            throw new DUApiException(errorMessage, response.StatusCode, errorResponseContent, cfRay, appId);
                        }
                    }
                }
                catch (TaskCanceledException)
                {
                    // Swallow exception.
                }
            }
        }

        /// <summary>
        /// Posts a DURequest and maps failed statuses to DUApiException messages. On success, it
        /// deserializes the body and verifies its signature against this request's nonce before
        /// returning it.
        /// </summary>
        private async Task<DUResponse> CallInternal(DURequest request, string url, CancellationToken cancellationToken, TimeSpan? timeout)
        {
            string requestJson = JsonConvert.SerializeObject(request);
            using (var content = new StringContent(requestJson, Encoding.UTF8, "application/json"))
            using (var requestMessage = new HttpRequestMessage(HttpMethod.Post, url))
            using (var linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                try
                {
                    requestMessage.Content = content;
                    if (!string.IsNullOrEmpty(_apiKey))
                    {
                        requestMessage.Headers.Add("X-UIPATH-License", _apiKey);
                    }

                    // The linked source cancels when the caller's token fires or after the
                    // timeout, which defaults to 100 seconds, whichever comes first.
                    linkedTokenSource.CancelAfter(timeout ?? s_defaultTimeout);

                    using (var response = await _requestHandler.HandleRequest(
                        requestMessage,
                        r => _localClient.SendAsync(r, linkedTokenSource.Token)).ConfigureAwait(false))
                    {
                        // Headers are read before the status check, so both error replies and
                        // signature failures can report them.
                        string appId = ResponseHeadersUtils.HandleHeadersProcessing(response.Headers, "Request-Context", ResponseHeadersUtils.AppIdPrefix, null);
                        string cfRay = ResponseHeadersUtils.HandleHeadersProcessing(response.Headers, "CF-RAY", null, ResponseHeadersUtils.CfRayOtpPostfix);

                        if (!response.IsSuccessStatusCode)
                        {
                            string errorResponseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                            string errorMessage = $"DocumentUnderstanding server returned {(int)response.StatusCode} ({response.ReasonPhrase}). Additional details: {errorResponseContent}. CF-RAY: {cfRay}. AppId: {appId}";
                            Trace.TraceError(errorMessage);

                            // 401, 403, 413 and 400 get fixed user-facing messages, and any other
                            // failure status keeps the detailed message built above; the raw body
                            // and header values stay on the exception in every case.
                            if (response.StatusCode == HttpStatusCode.Unauthorized)
                            {
                                throw new DUApiException("Your license could not be validated. Please make sure that the API key parameter is correctly configured.", response.StatusCode, errorResponseContent, cfRay, appId);
                            }
                            if (response.StatusCode == HttpStatusCode.Forbidden)
                            {
                                throw new DUApiException("Failed to consume the requested number of pages. Please check that your license key is valid and has enough units available.", response.StatusCode, errorResponseContent, cfRay, appId);
                            }
                            if (response.StatusCode == HttpStatusCode.RequestEntityTooLarge)
                            {
                                throw new DUApiException("You have exceeded the request size limitations of the currently used plan.", response.StatusCode, errorResponseContent, cfRay, appId);
                            }
                            if (response.StatusCode == HttpStatusCode.BadRequest)
                            {
                                throw new DUApiException("The service has rejected the request. Please make sure you are using the correct endpoint for the activity and that the API key parameter is correctly configured.", response.StatusCode, errorResponseContent, cfRay, appId);
                            }

                            throw new DUApiException(errorMessage, response.StatusCode, errorResponseContent, cfRay, appId);
                        }

                        var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        var duResponse = JsonConvert.DeserializeObject<DUResponse>(responseContent);
                        // A reply whose signature does not cover this nonce is rejected even with
                        // a success status, so only endpoints holding the signing key are
                        // accepted.
                        if (!_authenticator.IsResponseValid(request, duResponse))
                        {
                            throw new DUApiException("Response signature is invalid. Endpoint is not supported.", response.StatusCode, responseContent, cfRay, appId);
                        }
                        return duResponse;
                    }
                }
                catch (TaskCanceledException taskEx)
                {
                    // When the caller cancelled, the exception is rethrown unchanged; otherwise
                    // the linked timeout fired, and it is reported as a DUApiException.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        throw;
                    }
                    Trace.TraceError(taskEx.ToString());
                    throw new DUApiException("The DU service call timed out");
                }
            }
        }
    }
}
