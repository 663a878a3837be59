using System;
using System.Collections.Generic;
using Microsoft.Rest;
using UiPath.IdentityServer.Client.Models;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Sends create, list, read, update and delete requests for SCIM groups. Construction and
    /// ownership follow the same rules as AuditIngestion: only the constructors that create an
    /// IdentityServerApi set ApiClient, so only they dispose anything.
    /// </summary>
    public class ScimGroups : IDisposable, IApiAccessor, IScimGroups, IScimGroupsAsync
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScimGroups"/> class.
        /// </summary>
        public ScimGroups() : this((string) null)
        {
        }

        /// <summary>
        /// The non-null default means the getter can call GetInvocationList without a null check
        /// before a constructor runs.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScimGroups"/> class
        /// </summary>
        /// <param name="basePath">The target service's base path without trailing slash.</param>
        public ScimGroups(string basePath)
        {
            // A null basePath, which the parameterless constructor passes, sets no BasePath of
            // its own, so the global configuration's base path is kept.
            this.Configuration = UiPath.IdentityServer.Client.Configuration.MergeConfigurations(UiPath.IdentityServer.Client.GlobalConfiguration.Instance, new UiPath.IdentityServer.Client.Configuration {BasePath = basePath == null ? null : new Uri(basePath)});
            this.ApiClient = new IdentityServerApi {BaseUri = this.Configuration.BasePath };
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = UiPath.IdentityServer.Client.Configuration.DefaultExceptionFactory;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScimGroups"/> class using Configuration object
        /// </summary>
        /// <param name="configuration">An instance of Configuration</param>
        public ScimGroups(Configuration configuration)
        {
            if (configuration == null) throw new ArgumentNullException("configuration");

            this.Configuration = UiPath.IdentityServer.Client.Configuration.MergeConfigurations(UiPath.IdentityServer.Client.GlobalConfiguration.Instance, configuration);
            this.ApiClient = new IdentityServerApi {BaseUri = this.Configuration.BasePath };
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = UiPath.IdentityServer.Client.Configuration.DefaultExceptionFactory;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScimGroups"/> class
        /// using an HTTP client instance.
        /// </summary>
        /// <param name="client">The HTTP client whose base address is used as the base path.</param>
        /// <param name="handler">The HTTP client handler.</param>
        public ScimGroups(System.Net.Http.HttpClient client, System.Net.Http.HttpClientHandler handler = null) : this(client, client.BaseAddress.ToString(), handler)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScimGroups"/> class using an HTTP client and a base path
        /// </summary>
        /// <param name="client">The HTTP client.</param>
        /// <param name="basePath">The target service's base path without trailing slash.</param>
        /// <param name="handler">The HTTP client handler.</param>
        public ScimGroups(System.Net.Http.HttpClient client, string basePath, System.Net.Http.HttpClientHandler handler = null)
        {
            // The one-argument HttpClient overload reads client.BaseAddress first, so a null
            // client or BaseAddress fails there before this check runs.
            if (client == null) throw new ArgumentNullException("client");

            this.Configuration = UiPath.IdentityServer.Client.Configuration.MergeConfigurations(UiPath.IdentityServer.Client.GlobalConfiguration.Instance, new UiPath.IdentityServer.Client.Configuration { BasePath = new Uri(basePath) });
            this.ApiClient = new IdentityServerApi(client, null, null, true, handler) {BaseUri = this.Configuration.BasePath };
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = UiPath.IdentityServer.Client.Configuration.DefaultExceptionFactory;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScimGroups"/> class using Configuration object
        /// </summary>
        /// <param name="client">The HTTP client.</param>
        /// <param name="configuration">An instance of Configuration</param>
        /// <param name="handler">The HTTP client handler.</param>
        public ScimGroups(System.Net.Http.HttpClient client, Configuration configuration, System.Net.Http.HttpClientHandler handler = null)
        {
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (client == null) throw new ArgumentNullException("client");

            this.Configuration = UiPath.IdentityServer.Client.Configuration.MergeConfigurations(UiPath.IdentityServer.Client.GlobalConfiguration.Instance, configuration);
            this.ApiClient = new IdentityServerApi(client, null, null, true, handler) {BaseUri = this.Configuration.BasePath };
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = UiPath.IdentityServer.Client.Configuration.DefaultExceptionFactory;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScimGroups"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="asyncClient">The client interface for asynchronous API access.</param>
        /// <param name="configuration">The configuration object.</param>
        public ScimGroups(ISynchronousClient client,IAsynchronousClient asyncClient, IReadableConfiguration configuration)
        {
            if (client == null) throw new ArgumentNullException("client");
            if (asyncClient == null) throw new ArgumentNullException("asyncClient");
            if (configuration == null) throw new ArgumentNullException("configuration");

            // ApiClient stays null, so Dispose leaves the injected clients alone; client is
            // checked but never stored.
            this.AsynchronousClient = asyncClient;
            this.Configuration = configuration;
            this.ExceptionFactory = UiPath.IdentityServer.Client.Configuration.DefaultExceptionFactory;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScimGroups"/> class
        /// using an api client instance.
        /// </summary>
        /// <param name="apiClient">The api client.</param>
        public ScimGroups(IdentityServerApi apiClient) : this(apiClient, UiPath.IdentityServer.Client.GlobalConfiguration.Instance)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScimGroups"/> class
        /// using an api client instance.
        /// </summary>
        /// <param name="apiClient">The api client.</param>
        /// <param name="configuration">The configuration object.</param>
        public ScimGroups(IdentityServerApi apiClient, IReadableConfiguration configuration)
        {
            // The exception names client although the parameter is apiClient.
            if (apiClient == null) throw new ArgumentNullException("client");
            if (configuration == null) throw new ArgumentNullException("configuration");

            this.AsynchronousClient = apiClient;
            this.Configuration = configuration;
            this.ExceptionFactory = UiPath.IdentityServer.Client.Configuration.DefaultExceptionFactory;
        }

        public void Dispose()
        {
            // ApiClient is null for the injected-client constructors, so the null-conditional call
            // is needed.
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
                // A multicast delegate throws on read rather than on set.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                {
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// Create user group
        /// </summary>
        /// <exception cref="Microsoft.Rest.HttpOperationException">Thrown when fails to make API call</exception>
        /// <param name="customHeaders">Headers that will be added to request.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <returns>A response object containing the response body and response headers.</returns>
        public async System.Threading.Tasks.Task<HttpOperationResponse<SCIMGroupDTO>> CreateGroupsWithHttpMessagesAsync(CreateGroupCommandSCIM createGroupCommandSCIM = default(CreateGroupCommandSCIM), Dictionary<string, List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {

            UiPath.IdentityServer.Client.RequestOptions localVarRequestOptions = new UiPath.IdentityServer.Client.RequestOptions();

            string[] _contentTypes = new string[] { 
                "application/json"
            };
            string[] _accepts = new string[] {
            };

            var localVarContentType = UiPath.IdentityServer.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = UiPath.IdentityServer.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            // A null command is still assigned; what is then sent depends on the client.
            localVarRequestOptions.Data = createGroupCommandSCIM;

            if (!String.IsNullOrEmpty(this.Configuration.AccessToken) && !localVarRequestOptions.HeaderParameters.ContainsKey("Authorization"))
            {
                localVarRequestOptions.HeaderParameters.Add("Authorization", "Bearer " + this.Configuration.AccessToken);
            }

            if (customHeaders != null)
            {
                foreach(var _header in customHeaders)
                {
                    // Custom headers are merged last, so they override Content-Type, Accept and
                    // the bearer token set earlier.
                    if (localVarRequestOptions.HeaderParameters.ContainsKey(_header.Key))
                        localVarRequestOptions.HeaderParameters[_header.Key] = _header.Value;
                    else
                        localVarRequestOptions.HeaderParameters.Add(_header.Key, _header.Value);
                }
            }

            // Both 200 and 400 count as success, so a 400 is returned and deserialized as
            // SCIMGroupDTO instead of throwing; callers must check the status themselves.
            var responseCodes = new List<int> { 200, 400 };
            localVarRequestOptions.ResponseStatusCodes = responseCodes;

            // make the HTTP request
            var localVarResponse = await this.AsynchronousClient.PostAsync<SCIMGroupDTO>("/scim/groups", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            // Statuses outside 200 and 400, including 201, throw HttpOperationException with the
            // response text attached.
            if (!responseCodes.Contains((int)localVarResponse.Response.StatusCode))
            {
                var exception = new HttpOperationException($"Operation returned an invalid status code '{localVarResponse.Response.StatusCode}'");
                string _responseContent = string.Empty;
                if (localVarResponse.Response.Content != null)
                    _responseContent = await localVarResponse.Response.Content.ReadAsStringAsync().ConfigureAwait(false);
                exception.Request = new HttpRequestMessageWrapper(localVarResponse.Request, _responseContent);
                exception.Response = new HttpResponseMessageWrapper(localVarResponse.Response, _responseContent);
                throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Delete user group
        /// </summary>
        /// <exception cref="Microsoft.Rest.HttpOperationException">Thrown when fails to make API call</exception>
        /// <param name="customHeaders">Headers that will be added to request.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <returns>A response object containing the response body and response headers.</returns>
        public async System.Threading.Tasks.Task<HttpOperationResponse> DeleteGroupWithHttpMessagesAsync(string groupId, Dictionary<string, List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            // verify the required parameter 'groupId' is set
            if (groupId == null)
                throw new ApiException(400, "Missing required parameter 'groupId' when calling ScimGroups->DeleteGroup");

            // The null check above runs before any options are built, so a missing id never
            // reaches the network.
            UiPath.IdentityServer.Client.RequestOptions localVarRequestOptions = new UiPath.IdentityServer.Client.RequestOptions();

            string[] _contentTypes = new string[] {
            };
            string[] _accepts = new string[] {
            };

            var localVarContentType = UiPath.IdentityServer.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = UiPath.IdentityServer.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            // Fills the {groupId} placeholder in the route below. An empty string passes the null
            // check and is still sent.
            localVarRequestOptions.PathParameters.Add("groupId", UiPath.IdentityServer.Client.ClientUtils.ParameterToString(groupId)); // path parameter

            if (!String.IsNullOrEmpty(this.Configuration.AccessToken) && !localVarRequestOptions.HeaderParameters.ContainsKey("Authorization"))
            {
                localVarRequestOptions.HeaderParameters.Add("Authorization", "Bearer " + this.Configuration.AccessToken);
            }

            if (customHeaders != null)
            {
                foreach(var _header in customHeaders)
                {
                    if (localVarRequestOptions.HeaderParameters.ContainsKey(_header.Key))
                        localVarRequestOptions.HeaderParameters[_header.Key] = _header.Value;
                    else
                        localVarRequestOptions.HeaderParameters.Add(_header.Key, _header.Value);
                }
            }

            // Only 200 counts as success; 204 No Content throws.
            var responseCodes = new List<int> { 200 };
            localVarRequestOptions.ResponseStatusCodes = responseCodes;

            // make the HTTP request
            var localVarResponse = await this.AsynchronousClient.DeleteAsync("/scim/groups/{groupId}", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            if (!responseCodes.Contains((int)localVarResponse.Response.StatusCode))
            {
                var exception = new HttpOperationException($"Operation returned an invalid status code '{localVarResponse.Response.StatusCode}'");
                string _responseContent = string.Empty;
                if (localVarResponse.Response.Content != null)
                    _responseContent = await localVarResponse.Response.Content.ReadAsStringAsync().ConfigureAwait(false);
                exception.Request = new HttpRequestMessageWrapper(localVarResponse.Request, _responseContent);
                exception.Response = new HttpResponseMessageWrapper(localVarResponse.Response, _responseContent);
                throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Get user groups
        /// </summary>
        /// <exception cref="Microsoft.Rest.HttpOperationException">Thrown when fails to make API call</exception>
        /// <param name="customHeaders">Headers that will be added to request.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <returns>A response object containing the response body and response headers.</returns>
        public async System.Threading.Tasks.Task<HttpOperationResponse<SCIMGroupFilteredResponse>> GetWithHttpMessagesAsync(string excludedAttributes = default(string), string filter = default(string), Dictionary<string, List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {

            UiPath.IdentityServer.Client.RequestOptions localVarRequestOptions = new UiPath.IdentityServer.Client.RequestOptions();

            string[] _contentTypes = new string[] {
            };
            string[] _accepts = new string[] {
            };

            var localVarContentType = UiPath.IdentityServer.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = UiPath.IdentityServer.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            // Each query parameter is added only when non-null; an empty string is still sent.
            if (excludedAttributes != null) localVarRequestOptions.QueryParameters.Add(UiPath.IdentityServer.Client.ClientUtils.ParameterToMultiMap("", "excludedAttributes", excludedAttributes));
            if (filter != null) localVarRequestOptions.QueryParameters.Add(UiPath.IdentityServer.Client.ClientUtils.ParameterToMultiMap("", "filter", filter));

            if (!String.IsNullOrEmpty(this.Configuration.AccessToken) && !localVarRequestOptions.HeaderParameters.ContainsKey("Authorization"))
            {
                localVarRequestOptions.HeaderParameters.Add("Authorization", "Bearer " + this.Configuration.AccessToken);
            }

            if (customHeaders != null)
            {
                foreach(var _header in customHeaders)
                {
                    if (localVarRequestOptions.HeaderParameters.ContainsKey(_header.Key))
                        localVarRequestOptions.HeaderParameters[_header.Key] = _header.Value;
                    else
                        localVarRequestOptions.HeaderParameters.Add(_header.Key, _header.Value);
                }
            }

            // Only 200 counts as success for the list request.
            var responseCodes = new List<int> { 200 };
            localVarRequestOptions.ResponseStatusCodes = responseCodes;

            // make the HTTP request
            var localVarResponse = await this.AsynchronousClient.GetAsync<SCIMGroupFilteredResponse>("/scim/groups", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            if (!responseCodes.Contains((int)localVarResponse.Response.StatusCode))
            {
                var exception = new HttpOperationException($"Operation returned an invalid status code '{localVarResponse.Response.StatusCode}'");
                string _responseContent = string.Empty;
                if (localVarResponse.Response.Content != null)
                    _responseContent = await localVarResponse.Response.Content.ReadAsStringAsync().ConfigureAwait(false);
                exception.Request = new HttpRequestMessageWrapper(localVarResponse.Request, _responseContent);
                exception.Response = new HttpResponseMessageWrapper(localVarResponse.Response, _responseContent);
                throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Get user group
        /// </summary>
        /// <exception cref="Microsoft.Rest.HttpOperationException">Thrown when fails to make API call</exception>
        /// <param name="customHeaders">Headers that will be added to request.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <returns>A response object containing the response body and response headers.</returns>
        public async System.Threading.Tasks.Task<HttpOperationResponse<SCIMGroupDTO>> GetGroupsWithHttpMessagesAsync(string groupId, Dictionary<string, List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            // verify the required parameter 'groupId' is set
            if (groupId == null)
                throw new ApiException(400, "Missing required parameter 'groupId' when calling ScimGroups->GetGroups");

            UiPath.IdentityServer.Client.RequestOptions localVarRequestOptions = new UiPath.IdentityServer.Client.RequestOptions();

            string[] _contentTypes = new string[] {
            };
            string[] _accepts = new string[] {
            };

            var localVarContentType = UiPath.IdentityServer.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = UiPath.IdentityServer.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            localVarRequestOptions.PathParameters.Add("groupId", UiPath.IdentityServer.Client.ClientUtils.ParameterToString(groupId)); // path parameter

            if (!String.IsNullOrEmpty(this.Configuration.AccessToken) && !localVarRequestOptions.HeaderParameters.ContainsKey("Authorization"))
            {
                localVarRequestOptions.HeaderParameters.Add("Authorization", "Bearer " + this.Configuration.AccessToken);
            }

            if (customHeaders != null)
            {
                foreach(var _header in customHeaders)
                {
                    if (localVarRequestOptions.HeaderParameters.ContainsKey(_header.Key))
                        localVarRequestOptions.HeaderParameters[_header.Key] = _header.Value;
                    else
                        localVarRequestOptions.HeaderParameters.Add(_header.Key, _header.Value);
                }
            }

            // 400 is accepted, so an error reply comes back as a SCIMGroupDTO instead of an
            // exception.
            var responseCodes = new List<int> { 200, 400 };
            localVarRequestOptions.ResponseStatusCodes = responseCodes;

            // make the HTTP request
            var localVarResponse = await this.AsynchronousClient.GetAsync<SCIMGroupDTO>("/scim/groups/{groupId}", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            if (!responseCodes.Contains((int)localVarResponse.Response.StatusCode))
            {
                var exception = new HttpOperationException($"Operation returned an invalid status code '{localVarResponse.Response.StatusCode}'");
                string _responseContent = string.Empty;
                if (localVarResponse.Response.Content != null)
                    _responseContent = await localVarResponse.Response.Content.ReadAsStringAsync().ConfigureAwait(false);
                exception.Request = new HttpRequestMessageWrapper(localVarResponse.Request, _responseContent);
                exception.Response = new HttpResponseMessageWrapper(localVarResponse.Response, _responseContent);
                throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Update user
        /// </summary>
        /// <exception cref="Microsoft.Rest.HttpOperationException">Thrown when fails to make API call</exception>
        /// <param name="customHeaders">Headers that will be added to request.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <returns>A response object containing the response body and response headers.</returns>
        public async System.Threading.Tasks.Task<HttpOperationResponse> UpdateGroupWithHttpMessagesAsync(string groupId, UpdateUserCommandSCIM updateUserCommandSCIM = default(UpdateUserCommandSCIM), Dictionary<string, List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            // verify the required parameter 'groupId' is set
            if (groupId == null)
                throw new ApiException(400, "Missing required parameter 'groupId' when calling ScimGroups->UpdateGroup");

            // Options are built only after the null check above passes.
            UiPath.IdentityServer.Client.RequestOptions localVarRequestOptions = new UiPath.IdentityServer.Client.RequestOptions();

            string[] _contentTypes = new string[] { 
                "application/json"
            };
            string[] _accepts = new string[] {
            };

            var localVarContentType = UiPath.IdentityServer.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = UiPath.IdentityServer.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            // Both the path id and the JSON body are set; the body may be null.
            localVarRequestOptions.PathParameters.Add("groupId", UiPath.IdentityServer.Client.ClientUtils.ParameterToString(groupId)); // path parameter
            localVarRequestOptions.Data = updateUserCommandSCIM;

            if (!String.IsNullOrEmpty(this.Configuration.AccessToken) && !localVarRequestOptions.HeaderParameters.ContainsKey("Authorization"))
            {
                localVarRequestOptions.HeaderParameters.Add("Authorization", "Bearer " + this.Configuration.AccessToken);
            }

            if (customHeaders != null)
            {
                foreach(var _header in customHeaders)
                {
                    if (localVarRequestOptions.HeaderParameters.ContainsKey(_header.Key))
                        localVarRequestOptions.HeaderParameters[_header.Key] = _header.Value;
                    else
                        localVarRequestOptions.HeaderParameters.Add(_header.Key, _header.Value);
                }
            }

            // Only 200 counts as success for the PATCH; 204 throws.
            var responseCodes = new List<int> { 200 };
            localVarRequestOptions.ResponseStatusCodes = responseCodes;

            // make the HTTP request
            var localVarResponse = await this.AsynchronousClient.PatchAsync("/scim/groups/{groupId}", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            // The check is the same as in the other calls, so a change to the accepted codes must
            // go in responseCodes above.
            if (!responseCodes.Contains((int)localVarResponse.Response.StatusCode))
            {
                var exception = new HttpOperationException($"Operation returned an invalid status code '{localVarResponse.Response.StatusCode}'");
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
