using Microsoft.Rest;
using Microsoft.Rest.Serialization;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Orchestrator.AiFabric.Model;

namespace UiPath.Orchestrator.AiFabric
{
    /// <summary>
    /// Builds on the Rest runtime's ServiceClient, which holds the HttpClient that SendRequestAsync
    /// sends through and disposes it when disposeHttpClient is true.
    /// </summary>
    public class MLSkills : ServiceClient<MLSkills>, IMLSkills
    {
        /// <summary>
        /// Message for the ValidationException thrown when BaseUri is null, which can only happen
        /// if a caller sets it to null after Initialize has run.
        /// </summary>
        const string _aiFabricNotConfiguredErrorMessage = "AI Fabric connection to Orchestrator has not been properly configured";

        /// <summary>
        /// Defaults to a logger that discards output, so SendRequestAsync can warn about non-JSON
        /// bodies without a null check; assign a real logger to keep those warnings.
        /// </summary>
        public Castle.Core.Logging.ILogger Logger { get; set; } = Castle.Core.Logging.NullLogger.Instance;

        /// <summary>
        /// Initialize runs after the base constructor, so BaseUri and both serializer settings
        /// exist before any request method can be called.
        /// </summary>
        public MLSkills(System.Net.Http.HttpClient httpClient, bool disposeHttpClient = true) : base(httpClient, disposeHttpClient)
        {
            Initialize();
        }

        /// <summary>
        /// Root of every request URL; the builders add a trailing slash when it is missing so that
        /// a path segment in BaseUri survives the join.
        /// </summary>
        public System.Uri BaseUri { get; set; }
        /// <summary>
        /// Used only to render pageNum and pageSize as query-string text.
        /// </summary>
        public Newtonsoft.Json.JsonSerializerSettings SerializationSettings { get; private set; }
        /// <summary>
        /// Used by SendRequestAsync to read JSON bodies of 200 responses into the requested type.
        /// </summary>
        public Newtonsoft.Json.JsonSerializerSettings DeserializationSettings { get; private set; }

        /// <summary>
        /// Returns only the deserialized body, with no custom headers sent. Body is null, not an
        /// exception, when the status is 401, 403, 404 or 500, or when a 200 response is not JSON,
        /// so callers must check for null.
        /// </summary>
        public async Task<ResponseData<PageData<MLSkillDto>>> GetMLSkillsUsingGETAsync(string accountId, string tenantId, string userId, string fields = default(string), string name = default(string), string organizationId = default(string), int? pageNum = 1, int? pageSize = 10, string sortBy = "name", string sortOrder = "ASC", string status = default(string), CancellationToken cancellationToken = default(CancellationToken))
        {
            var httpOperationResponse = await GetMLSkillsUsingGETWithHttpMessagesAsync(accountId, tenantId, userId, fields, name, organizationId, pageNum, pageSize, sortBy, sortOrder, status, null, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            // Disposing the operation response releases its request and response messages; the
            // body is a separate deserialized object and stays usable after that.
            using (httpOperationResponse)
            {
                return httpOperationResponse.Body;
            }
        }

        /// <summary>
        /// Same pattern as the list call: the body is null for 401, 403, 404, 500 or a non-JSON
        /// 200.
        /// </summary>
        public async Task<ResponseData<MLSkillDto>> GetMLSkillByIdUsingGETAsync(string accountId, string mlSkillId, string tenantId, string userId, string organizationId = default(string), CancellationToken cancellationToken = default(CancellationToken))
        {
            var httpOperationResponse = await GetMLSkillByIdUsingGETWithHttpMessagesAsync(accountId, mlSkillId, tenantId, userId, organizationId, null, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            using (httpOperationResponse)
            {
                return httpOperationResponse.Body;
            }
        }

        /// <summary>
        /// By default asks for page 1 of ten versions, sorted by version in descending order;
        /// passing null for any of these leaves that parameter out of the URL.
        /// </summary>
        public async Task<ResponseData<PageData<MLSkillVersionDto>>> GetMLSkillVersionsUsingGETAsync(string accountId, string mlSkillId, string tenantId, string userId, string organizationId = default(string), int? pageNum = 1, int? pageSize = 10, string sortBy = "version", string sortOrder = "DESC", CancellationToken cancellationToken = default(CancellationToken))
        {
            var httpOperationResponse = await GetMLSkillVersionsUsingGETWithHttpMessagesAsync(accountId, mlSkillId, tenantId, userId, organizationId, pageNum, pageSize, sortBy, sortOrder, null, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            using (httpOperationResponse)
            {
                return httpOperationResponse.Body;
            }
        }


        /// <summary>
        /// Replaces an existing header of the same name instead of adding a second value, and does
        /// nothing for a null value, which is how a null organizationId is left out of the request.
        /// </summary>
        private static void UpdateHeader(HttpRequestMessage httpRequest, string key, string value)
        {
            if (value == null)
            {
                return;
            }
            if (httpRequest.Headers.Contains(key))
            {
                httpRequest.Headers.Remove(key);
            }
            httpRequest.Headers.TryAddWithoutValidation(key, value);
        }

        /// <summary>
        /// Runs after the identity headers, so a custom header named, for example, user-id
        /// overrides the value UpdateHeader set; a null dictionary adds nothing.
        /// </summary>
        private static void AddCustomHeaders(HttpRequestMessage httpRequest, Dictionary<string, List<string>> customHeaders = null)
        {
            if (customHeaders != null)
            {
                foreach (var header in customHeaders)
                {
                    if (httpRequest.Headers.Contains(header.Key))
                    {
                        httpRequest.Headers.Remove(header.Key);
                    }
                    httpRequest.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
        }

        private void Initialize()
        {
            // Starting endpoint; every request targets this host until a caller assigns BaseUri.
            BaseUri = new System.Uri("http://localhost");
            // ISO dates in UTC, null members omitted, and the Rest runtime's
            // ReadOnlyJsonContractResolver, which leaves read-only properties out when writing
            // JSON.
            SerializationSettings = new Newtonsoft.Json.JsonSerializerSettings
            {
                Formatting = Newtonsoft.Json.Formatting.Indented,
                DateFormatHandling = Newtonsoft.Json.DateFormatHandling.IsoDateFormat,
                DateTimeZoneHandling = Newtonsoft.Json.DateTimeZoneHandling.Utc,
                NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore,
                ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Serialize,
                ContractResolver = new Microsoft.Rest.Serialization.ReadOnlyJsonContractResolver(),
                Converters = new System.Collections.Generic.List<Newtonsoft.Json.JsonConverter>
                {
                    new Microsoft.Rest.Serialization.Iso8601TimeSpanConverter()
                }
            };
            // Same options as the serializer settings minus indentation, applied when reading
            // response bodies.
            DeserializationSettings = new Newtonsoft.Json.JsonSerializerSettings
            {
                DateFormatHandling = Newtonsoft.Json.DateFormatHandling.IsoDateFormat,
                DateTimeZoneHandling = Newtonsoft.Json.DateTimeZoneHandling.Utc,
                NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore,
                ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Serialize,
                ContractResolver = new Microsoft.Rest.Serialization.ReadOnlyJsonContractResolver(),
                Converters = new System.Collections.Generic.List<Newtonsoft.Json.JsonConverter>
                {
                    new Microsoft.Rest.Serialization.Iso8601TimeSpanConverter()
                }
            };
        }
        /// <summary>
        /// Requires only accountId, tenantId and userId. Because of the defaults, pageNum,
        /// pageSize, sortBy and sortOrder are always sent unless a caller passes null explicitly;
        /// fields, name and status are sent only when given.
        /// </summary>
        private async Task<HttpOperationResponse<ResponseData<PageData<MLSkillDto>>>> GetMLSkillsUsingGETWithHttpMessagesAsync(string accountId, string tenantId, string userId, string fields = default(string), string name = default(string), string organizationId = default(string), int? pageNum = 1, int? pageSize = 10, string sortBy = "name", string sortOrder = "ASC", string status = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (accountId == null)
            {
                throw new Microsoft.Rest.ValidationException(Microsoft.Rest.ValidationRules.CannotBeNull, "accountId");
            }
            if (tenantId == null)
            {
                throw new Microsoft.Rest.ValidationException(Microsoft.Rest.ValidationRules.CannotBeNull, "tenantId");
            }
            if (userId == null)
            {
                throw new Microsoft.Rest.ValidationException(Microsoft.Rest.ValidationRules.CannotBeNull, "userId");
            }
            // Checked after the arguments, so a null id is reported before a missing endpoint.
            if (BaseUri == null)
            {
                throw new ValidationException(_aiFabricNotConfiguredErrorMessage);
            }
            var aifabricEndpointAbsoluteUri = BaseUri.AbsoluteUri;
            var _baseUrl = new Uri(new Uri(aifabricEndpointAbsoluteUri + (aifabricEndpointAbsoluteUri.EndsWith("/") ? string.Empty : "/")), "v1/mlskills").ToString();
            // includedLanguageGroups=ALL is always present, so this list is never empty and the
            // query string is always appended below.
            System.Collections.Generic.List<string> _queryParameters = new System.Collections.Generic.List<string>() { "includedLanguageGroups=ALL" };
            if (fields != null)
            {
                _queryParameters.Add(string.Format("fields={0}", System.Uri.EscapeDataString(fields)));
            }
            if (name != null)
            {
                _queryParameters.Add(string.Format("name={0}", System.Uri.EscapeDataString(name)));
            }
            if (pageNum != null)
            {
                // The int is rendered through JSON, giving its plain digits, and Trim drops any
                // surrounding quotes; pageNum 2 becomes pageNum=2.
                _queryParameters.Add(string.Format("pageNum={0}", System.Uri.EscapeDataString(Microsoft.Rest.Serialization.SafeJsonConvert.SerializeObject(pageNum, SerializationSettings).Trim('"'))));
            }
            if (pageSize != null)
            {
                _queryParameters.Add(string.Format("pageSize={0}", System.Uri.EscapeDataString(Microsoft.Rest.Serialization.SafeJsonConvert.SerializeObject(pageSize, SerializationSettings).Trim('"'))));
            }
            if (sortBy != null)
            {
                _queryParameters.Add(string.Format("sortBy={0}", System.Uri.EscapeDataString(sortBy)));
            }
            if (sortOrder != null)
            {
                _queryParameters.Add(string.Format("sortOrder={0}", System.Uri.EscapeDataString(sortOrder)));
            }
            if (status != null)
            {
                _queryParameters.Add(string.Format("status={0}", System.Uri.EscapeDataString(status)));
            }
            if (_queryParameters.Count > 0)
            {
                // Parameters keep the order of the checks above. Example with name abc and all
                // defaults:
                // ?includedLanguageGroups=ALL&name=abc&pageNum=1&pageSize=10&sortBy=name&sortOrder=ASC.
                _baseUrl += "?" + string.Join("&", _queryParameters);
            }
            
            System.Net.Http.HttpRequestMessage _httpRequest = new System.Net.Http.HttpRequestMessage();
            _httpRequest.Method = new System.Net.Http.HttpMethod("GET");
            _httpRequest.RequestUri = new System.Uri(_baseUrl);

            // Caller identity travels in headers rather than the URL; organization-id is omitted
            // when organizationId is null.
            UpdateHeader(_httpRequest, "account-id", accountId);
            UpdateHeader(_httpRequest, "organization-id", organizationId);
            UpdateHeader(_httpRequest, "tenant-id", tenantId);
            UpdateHeader(_httpRequest, "user-id", userId);
            AddCustomHeaders(_httpRequest, customHeaders);

            // On success the request is carried back inside the returned HttpOperationResponse;
            // SendRequestAsync disposes it itself only when it throws.
            return await SendRequestAsync<ResponseData<PageData<MLSkillDto>>>(_httpRequest, cancellationToken);
        }

        /// <summary>
        /// Same checks and headers as the list builder, with mlSkillId also required and no query
        /// string.
        /// </summary>
        private async Task<HttpOperationResponse<ResponseData<MLSkillDto>>> GetMLSkillByIdUsingGETWithHttpMessagesAsync(string accountId, string mlSkillId, string tenantId, string userId, string organizationId = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (accountId == null)
            {
                throw new Microsoft.Rest.ValidationException(Microsoft.Rest.ValidationRules.CannotBeNull, "accountId");
            }
            if (mlSkillId == null)
            {
                throw new Microsoft.Rest.ValidationException(Microsoft.Rest.ValidationRules.CannotBeNull, "mlSkillId");
            }
            if (tenantId == null)
            {
                throw new Microsoft.Rest.ValidationException(Microsoft.Rest.ValidationRules.CannotBeNull, "tenantId");
            }
            if (userId == null)
            {
                throw new Microsoft.Rest.ValidationException(Microsoft.Rest.ValidationRules.CannotBeNull, "userId");
            }
            if (BaseUri == null)
            {
                throw new ValidationException(_aiFabricNotConfiguredErrorMessage);
            }
            var aifabricEndpointAbsoluteUri = BaseUri.AbsoluteUri;
            // The id is escaped and substituted only after the join, so characters such as / or ?
            // in it stay inside one path segment instead of changing the path or starting a query.
            var _baseUrl = new Uri(new Uri(aifabricEndpointAbsoluteUri + (aifabricEndpointAbsoluteUri.EndsWith("/") ? string.Empty : "/")), "v1/mlskills/{mlSkillId}").ToString();
            _baseUrl = _baseUrl.Replace("{mlSkillId}", System.Uri.EscapeDataString(mlSkillId));

            System.Net.Http.HttpRequestMessage _httpRequest = new System.Net.Http.HttpRequestMessage();
            _httpRequest.Method = new System.Net.Http.HttpMethod("GET");
            _httpRequest.RequestUri = new System.Uri(_baseUrl);

            UpdateHeader(_httpRequest, "account-id", accountId);
            UpdateHeader(_httpRequest, "organization-id", organizationId);
            UpdateHeader(_httpRequest, "tenant-id", tenantId);
            UpdateHeader(_httpRequest, "user-id", userId);
            AddCustomHeaders(_httpRequest, customHeaders);

            return await SendRequestAsync<ResponseData<MLSkillDto>>(_httpRequest, cancellationToken);
        }

        /// <summary>
        /// Unlike the list builder, this adds no fixed parameter, so whether a query string appears
        /// depends entirely on the paging and sort arguments.
        /// </summary>
        private async Task<HttpOperationResponse<ResponseData<PageData<MLSkillVersionDto>>>> GetMLSkillVersionsUsingGETWithHttpMessagesAsync(string accountId, string mlSkillId, string tenantId, string userId, string organizationId = default(string), int? pageNum = 1, int? pageSize = 10, string sortBy = "version", string sortOrder = "DESC", Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (accountId == null)
            {
                throw new Microsoft.Rest.ValidationException(Microsoft.Rest.ValidationRules.CannotBeNull, "accountId");
            }
            if (mlSkillId == null)
            {
                throw new Microsoft.Rest.ValidationException(Microsoft.Rest.ValidationRules.CannotBeNull, "mlSkillId");
            }
            if (tenantId == null)
            {
                throw new Microsoft.Rest.ValidationException(Microsoft.Rest.ValidationRules.CannotBeNull, "tenantId");
            }
            if (userId == null)
            {
                throw new Microsoft.Rest.ValidationException(Microsoft.Rest.ValidationRules.CannotBeNull, "userId");
            }
            if (BaseUri == null)
            {
                throw new ValidationException(_aiFabricNotConfiguredErrorMessage);
            }
            var aifabricEndpointAbsoluteUri = BaseUri.AbsoluteUri;
            var _baseUrl = new Uri(new Uri(aifabricEndpointAbsoluteUri + (aifabricEndpointAbsoluteUri.EndsWith("/") ? string.Empty : "/")), "v1/mlskills/{mlSkillId}/versions").ToString();
            _baseUrl = _baseUrl.Replace("{mlSkillId}", System.Uri.EscapeDataString(mlSkillId));
            System.Collections.Generic.List<string> _queryParameters = new System.Collections.Generic.List<string>();
            if (pageNum != null)
            {
                _queryParameters.Add(string.Format("pageNum={0}", System.Uri.EscapeDataString(Microsoft.Rest.Serialization.SafeJsonConvert.SerializeObject(pageNum, SerializationSettings).Trim('"'))));
            }
            if (pageSize != null)
            {
                _queryParameters.Add(string.Format("pageSize={0}", System.Uri.EscapeDataString(Microsoft.Rest.Serialization.SafeJsonConvert.SerializeObject(pageSize, SerializationSettings).Trim('"'))));
            }
            if (sortBy != null)
            {
                _queryParameters.Add(string.Format("sortBy={0}", System.Uri.EscapeDataString(sortBy)));
            }
            if (sortOrder != null)
            {
                _queryParameters.Add(string.Format("sortOrder={0}", System.Uri.EscapeDataString(sortOrder)));
            }
            // If pageNum, pageSize, sortBy and sortOrder are all null, the URL ends at /versions
            // with no question mark.
            if (_queryParameters.Count > 0)
            {
                _baseUrl += "?" + string.Join("&", _queryParameters);
            }
            
            System.Net.Http.HttpRequestMessage _httpRequest = new System.Net.Http.HttpRequestMessage();
            _httpRequest.Method = new System.Net.Http.HttpMethod("GET");
            _httpRequest.RequestUri = new System.Uri(_baseUrl);

            UpdateHeader(_httpRequest, "account-id", accountId);
            UpdateHeader(_httpRequest, "organization-id", organizationId);
            UpdateHeader(_httpRequest, "tenant-id", tenantId);
            UpdateHeader(_httpRequest, "user-id", userId);
            AddCustomHeaders(_httpRequest, customHeaders);

            return await SendRequestAsync<ResponseData<PageData<MLSkillVersionDto>>>(_httpRequest, cancellationToken);
        }

        /// <summary>
        /// Maps the response by status code: any code except 200, 401, 403, 404 and 500 throws
        /// HttpOperationException; those four non-200 codes return a result whose Body stays at its
        /// default; a 200 is deserialized if it carries JSON. The returned result owns both
        /// messages, and disposing it releases them.
        /// </summary>
        private async Task<HttpOperationResponse<T>> SendRequestAsync<T>(System.Net.Http.HttpRequestMessage httpRequest, System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
        {
            {
                // Stays null because these GET requests have no body; it only supplies the request
                // content for the exception wrapper.
                string _requestContent = null;

                // Send Request
                System.Net.Http.HttpResponseMessage _httpResponse = null;
                // Cancellation is checked before sending and again once the response has arrived.
                ct.ThrowIfCancellationRequested();
                _httpResponse = await HttpClient.SendAsync(httpRequest, ct).ConfigureAwait(continueOnCapturedContext: false);

                System.Net.HttpStatusCode _statusCode = _httpResponse.StatusCode;
                ct.ThrowIfCancellationRequested();
                string _responseContent = null;

                // 401, 403, 404 and 500 count as expected outcomes and fall through without an
                // exception; a 400 or a 302, for example, throws here.
                if ((int)_statusCode != 200 && (int)_statusCode != 401 && (int)_statusCode != 403 && (int)_statusCode != 404 && (int)_statusCode != 500)
                {
                    var ex = new HttpOperationException(string.Format("Operation returned an invalid status code '{0}'", _statusCode));
                    if (_httpResponse.Content != null)
                    {
                        // The body is read before disposal so the exception can carry it for
                        // diagnosis.
                        _responseContent = await _httpResponse.Content.ReadAsStringAsync(ct).ConfigureAwait(continueOnCapturedContext: false);
                    }
                    else
                    {
                        _responseContent = string.Empty;
                    }
                    ex.Request = new HttpRequestMessageWrapper(httpRequest, _requestContent);
                    ex.Response = new HttpResponseMessageWrapper(_httpResponse, _responseContent);
                    // Both messages are disposed before throwing because no result object will
                    // carry them back to a caller.
                    httpRequest.Dispose();
                    if (_httpResponse != null)
                    {
                        _httpResponse.Dispose();
                    }
                    throw ex;
                }

                // Create Result
                var _result = new HttpOperationResponse<T>
                {
                    Request = httpRequest,
                    Response = _httpResponse
                };

                // Only a 200 gets a body; the other accepted codes return the result with Body
                // unset, which is null for the reference types used here.
                if (HttpStatusCode.OK == _statusCode)
                {
                    // Requires an exact application/json media type; a response typed as
                    // text/html, for instance, takes the warning branch and yields a default Body.
                    if (_httpResponse.Content.Headers.ContentType.MediaType == "application/json")
                    {

                        _responseContent = await _httpResponse.Content.ReadAsStringAsync(ct).ConfigureAwait(continueOnCapturedContext: false);

                        try
                        {
                            _result.Body = Microsoft.Rest.Serialization.SafeJsonConvert.DeserializeObject<T>(_responseContent, DeserializationSettings);
                        }
                        catch (Newtonsoft.Json.JsonException ex)
                        {
                            httpRequest.Dispose();
                            if (_httpResponse != null)
                            {
                                _httpResponse.Dispose();
                            }
                            // Both messages are disposed because no result is returned; the raw
                            // content goes into the SerializationException so the bad payload can
                            // be inspected.
                            throw new SerializationException("Unable to deserialize the response.", _responseContent, ex);
                        }

                    }
                    else
                    {
                        // Logs the unexpected media type instead of throwing, so the caller
                        // receives a null body with no exception.
                        Logger.Warn($"Failed to get details from AIFabric, mediaType: {_httpResponse.Content.Headers.ContentType.MediaType} store");
                        _result.Body = default(T);
                    }
                }
                // On success the response is still undisposed inside the result; the public
                // wrappers dispose it after reading Body.
                return _result;
            }
        }
    }
}
