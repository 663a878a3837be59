using System;
using System.Collections.Generic;
using Microsoft.Rest;
using UiPath.IdentityServer.Client.Models;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Builds and sends requests for the audit ingestion endpoint. Every constructor sets
    /// Configuration, AsynchronousClient and ExceptionFactory; only some also set ApiClient, which
    /// is what Dispose releases.
    /// </summary>
    public class AuditIngestion : IDisposable, IApiAccessor, IAuditIngestion, IAuditIngestionAsync
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AuditIngestion"/> class.
        /// </summary>
        public AuditIngestion() : this(new UiPath.IdentityServer.Client.Configuration())
        {
        }

        /// <summary>
        /// Starts as a factory that returns null for every call, so the getter below never sees a
        /// null delegate before a constructor replaces it.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="AuditIngestion"/> class
        /// </summary>
        /// <param name="basePath">The target service's base path without trailing slash.</param>
        public AuditIngestion(string basePath)
        {
            // The global settings are merged with a configuration that holds only the base path. A
            // null basePath makes new Uri throw ArgumentNullException.
            this.Configuration = UiPath.IdentityServer.Client.Configuration.MergeConfigurations(UiPath.IdentityServer.Client.GlobalConfiguration.Instance, new UiPath.IdentityServer.Client.Configuration {BasePath = new Uri(basePath)});
            // This instance creates and owns its own IdentityServerApi, so Dispose releases it.
            this.ApiClient = new IdentityServerApi {BaseUri = this.Configuration.BasePath };
            // Requests go through AsynchronousClient, so it must point at the same object as
            // ApiClient.
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = UiPath.IdentityServer.Client.Configuration.DefaultExceptionFactory;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuditIngestion"/> class using Configuration object
        /// </summary>
        /// <param name="configuration">An instance of Configuration</param>
        public AuditIngestion(Configuration configuration)
        {
            if (configuration == null) throw new ArgumentNullException("configuration");

            // Values from the supplied configuration are merged over the global instance rather
            // than used alone.
            this.Configuration = UiPath.IdentityServer.Client.Configuration.MergeConfigurations(UiPath.IdentityServer.Client.GlobalConfiguration.Instance, configuration);
            this.ApiClient = new IdentityServerApi {BaseUri = this.Configuration.BasePath };
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = UiPath.IdentityServer.Client.Configuration.DefaultExceptionFactory;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuditIngestion"/> class
        /// using an HTTP client instance.
        /// </summary>
        /// <param name="client">The HTTP client whose base address is used as the base path.</param>
        /// <param name="handler">The HTTP client handler.</param>
        public AuditIngestion(System.Net.Http.HttpClient client, System.Net.Http.HttpClientHandler handler = null) : this(client, client.BaseAddress.ToString(), handler)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuditIngestion"/> class using an HTTP client and a base path
        /// </summary>
        /// <param name="client">The HTTP client.</param>
        /// <param name="basePath">The target service's base path without trailing slash.</param>
        /// <param name="handler">The HTTP client handler.</param>
        public AuditIngestion(System.Net.Http.HttpClient client, string basePath, System.Net.Http.HttpClientHandler handler = null)
        {
            // The client is checked before basePath is used. The two-argument overload above reads
            // client.BaseAddress first, so a null client or a null BaseAddress throws
            // NullReferenceException there and this check is never reached.
            if (client == null) throw new ArgumentNullException("client");

            this.Configuration = UiPath.IdentityServer.Client.Configuration.MergeConfigurations(UiPath.IdentityServer.Client.GlobalConfiguration.Instance, new UiPath.IdentityServer.Client.Configuration { BasePath = new Uri(basePath) });
            // The injected HttpClient and handler are passed to IdentityServerApi along with true;
            // ApiClient still holds the wrapper, so Dispose reaches it.
            this.ApiClient = new IdentityServerApi(client, null, null, true, handler) {BaseUri = this.Configuration.BasePath };
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = UiPath.IdentityServer.Client.Configuration.DefaultExceptionFactory;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuditIngestion"/> class using Configuration object
        /// </summary>
        /// <param name="client">The HTTP client.</param>
        /// <param name="configuration">An instance of Configuration</param>
        /// <param name="handler">The HTTP client handler.</param>
        public AuditIngestion(System.Net.Http.HttpClient client, Configuration configuration, System.Net.Http.HttpClientHandler handler = null)
        {
            // Configuration is checked before client, so when both are null the exception names
            // configuration.
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (client == null) throw new ArgumentNullException("client");

            this.Configuration = UiPath.IdentityServer.Client.Configuration.MergeConfigurations(UiPath.IdentityServer.Client.GlobalConfiguration.Instance, configuration);
            this.ApiClient = new IdentityServerApi(client, null, null, true, handler) {BaseUri = this.Configuration.BasePath };
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = UiPath.IdentityServer.Client.Configuration.DefaultExceptionFactory;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuditIngestion"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="asyncClient">The client interface for asynchronous API access.</param>
        /// <param name="configuration">The configuration object.</param>
        public AuditIngestion(ISynchronousClient client,IAsynchronousClient asyncClient, IReadableConfiguration configuration)
        {
            // Client must be non-null but is never stored; only asyncClient is used for calls.
            if (client == null) throw new ArgumentNullException("client");
            if (asyncClient == null) throw new ArgumentNullException("asyncClient");
            if (configuration == null) throw new ArgumentNullException("configuration");

            // ApiClient stays null here, so Dispose does nothing and the caller keeps ownership of
            // both clients.
            this.AsynchronousClient = asyncClient;
            // The configuration is used as given, without merging in the global instance.
            this.Configuration = configuration;
            this.ExceptionFactory = UiPath.IdentityServer.Client.Configuration.DefaultExceptionFactory;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuditIngestion"/> class
        /// using an api client instance.
        /// </summary>
        /// <param name="apiClient">The api client.</param>
        public AuditIngestion(IdentityServerApi apiClient) : this(apiClient, UiPath.IdentityServer.Client.GlobalConfiguration.Instance)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuditIngestion"/> class
        /// using an api client instance.
        /// </summary>
        /// <param name="apiClient">The api client.</param>
        /// <param name="configuration">The configuration object.</param>
        public AuditIngestion(IdentityServerApi apiClient, IReadableConfiguration configuration)
        {
            // The exception names client even though the parameter is apiClient.
            if (apiClient == null) throw new ArgumentNullException("client");
            if (configuration == null) throw new ArgumentNullException("configuration");

            // ApiClient is not set, so Dispose leaves the supplied apiClient for its owner to
            // dispose.
            this.AsynchronousClient = apiClient;
            this.Configuration = configuration;
            this.ExceptionFactory = UiPath.IdentityServer.Client.Configuration.DefaultExceptionFactory;
        }

        public void Dispose()
        {
            // The null-conditional call is needed because the constructors that take injected
            // clients leave ApiClient null.
            this.ApiClient?.Dispose();
        }

        /// <summary>
        /// Gets the API client. This is the IdentityServerApi object after OpenAPI Generator 5.0.0, whereas it was an HttpClient instance before.
        /// </summary>
        /// <value>The API client.</value>
        public IdentityServerApi ApiClient { get; set ; }

        /// <summary>
        /// Gets the asynchronous client. <see cref="UiPath.IdentityServer.Client.IAsynchronousClient"/>
        /// </summary>
        /// <value>The asynchronous client.</value>
        public IAsynchronousClient AsynchronousClient { get; set; }

        /// <summary>
        /// Gets the base path.
        /// </summary>
        /// <value>The base path.</value>
        public Uri GetBasePath()
        {
            // Throws NullReferenceException if Configuration has been set to null after
            // construction.
            return this.Configuration.BasePath;
        }

        /// <summary>
        /// Gets or sets the configuration object <seealso cref="UiPath.IdentityServer.Client.IReadableConfiguration"/>
        /// </summary>
        /// <value>An instance of the Configuration.</value>
        public IReadableConfiguration Configuration { get; set; }

        /// <summary>
        /// Provides a factory method hook for the creation of exceptions.
        /// </summary>
        public UiPath.IdentityServer.Client.ExceptionFactory ExceptionFactory
        {
            get
            {
                // A combined delegate would run every factory and only the last result would be
                // kept, so the getter throws InvalidOperationException instead of returning it.
                // The check runs on every read, not when the value is set.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                {
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            // The setter accepts null and multicast values; a multicast value only fails when it
            // is next read.
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// Ingest Audit Events
        /// </summary>
        /// <exception cref="Microsoft.Rest.HttpOperationException">Thrown when fails to make API call</exception>
        /// <param name="customHeaders">Headers that will be added to request.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <returns>A response object containing the response body and response headers.</returns>
        public async System.Threading.Tasks.Task<HttpOperationResponse> IngestAuditEventWithHttpMessagesAsync(System.Guid? xUiPathInternalAccountId = default(System.Guid?), AuditEventApiDto auditEventApiDto = default(AuditEventApiDto), Dictionary<string, List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {

            // A fresh options object per call keeps headers from earlier requests out of this one.
            UiPath.IdentityServer.Client.RequestOptions localVarRequestOptions = new UiPath.IdentityServer.Client.RequestOptions();

            string[] _contentTypes = new string[] { 
                "application/json"
            };
            string[] _accepts = new string[] {
            };

            // The body is sent as JSON, so the Content-Type comes from this one-entry list.
            var localVarContentType = UiPath.IdentityServer.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            // With no declared response types the selected Accept value may be null, and then no
            // Accept header is added.
            var localVarAccept = UiPath.IdentityServer.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);


                // Identifies the client library and its version to the service on every call.
                localVarRequestOptions.HeaderParameters.Add("X-UiPath-ApiClient-Info", UiPath.IdentityServer.Client.ClientUtils.ParameterToString("UiPath.IdentityServer.Client,3.0.21,csharp"));
            // The account header is sent only when an id is given; a null id leaves it out
            // entirely.
            if (xUiPathInternalAccountId != null) localVarRequestOptions.HeaderParameters.Add("x-UiPath-Internal-AccountId", UiPath.IdentityServer.Client.ClientUtils.ParameterToString(xUiPathInternalAccountId)); // header parameter
            localVarRequestOptions.Data = auditEventApiDto;

            // A bearer token is added only when an access token is configured and no Authorization
            // header is already present. Custom headers are merged after this, so a caller's
            // Authorization header replaces the configured token.
            if (!String.IsNullOrEmpty(this.Configuration.AccessToken) && !localVarRequestOptions.HeaderParameters.ContainsKey("Authorization"))
            {
                localVarRequestOptions.HeaderParameters.Add("Authorization", "Bearer " + this.Configuration.AccessToken);
            }

            if (customHeaders != null)
            {
                // A custom header whose name is already set replaces that whole value list. This
                // runs last, so custom headers win over Content-Type, Accept and the client-info
                // header.
                foreach(var _header in customHeaders)
                {
                    if (localVarRequestOptions.HeaderParameters.ContainsKey(_header.Key))
                        localVarRequestOptions.HeaderParameters[_header.Key] = _header.Value;
                    else
                        localVarRequestOptions.HeaderParameters.Add(_header.Key, _header.Value);
                }
            }

            // Only 200 counts as success. The same list is given to the client and used for the
            // check below, so the two must stay in step.
            var responseCodes = new List<int> { 200 };
            localVarRequestOptions.ResponseStatusCodes = responseCodes;

            var localVarResponse = await this.AsynchronousClient.PostAsync("/api/auditlogs", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            // Any status not in the list, including 2xx codes such as 201 or 204, throws
            // HttpOperationException.
            if (!responseCodes.Contains((int)localVarResponse.Response.StatusCode))
            {
                var exception = new HttpOperationException($"Operation returned an invalid status code '{localVarResponse.Response.StatusCode}'");
                // Empty when the response has no content, so the wrappers never receive null text.
                string _responseContent = string.Empty;
                if (localVarResponse.Response.Content != null)
                    _responseContent = await localVarResponse.Response.Content.ReadAsStringAsync().ConfigureAwait(false);
                exception.Request = new HttpRequestMessageWrapper(localVarResponse.Request, _responseContent);
                exception.Response = new HttpResponseMessageWrapper(localVarResponse.Response, _responseContent);
                throw exception;
            }

            return localVarResponse;
        }

    }
}
