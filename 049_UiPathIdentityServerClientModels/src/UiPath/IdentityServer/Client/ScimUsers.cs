using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization;
using Microsoft.Rest;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel.DataAnnotations;
using UiPath.IdentityServer.Client;
using UiPath.IdentityServer.Client.Models;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public partial class ScimUsers : IDisposable, IApiAccessor, IScimUsers, IScimUsersAsync
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ScimUsers"/> class
        /// using GlobalConfiguration.Instance to setup the API client.
        /// </summary>
        /// <returns></returns>
        public ScimUsers() : this((string)null)
        {
        }

        /// <summary>
        /// Field initializers run before any constructor body, and every constructor assigns
        /// ExceptionFactory, so this lambda is replaced before any request can be made.
        /// </summary>
        private UiPath.IdentityServer.Client.ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScimUsers"/> class
        /// using GlobalConfiguration.Instance and the given base path to setup the API client.
        /// </summary>
        /// <param name="basePath">The target service's base path in URL format.</param>
        /// <exception cref="ArgumentException"></exception>
        public ScimUsers(String basePath)
        {
            // basePath must be null or an absolute URI string. A null value leaves BasePath unset,
            // so the global base path is used; a relative path makes new Uri throw
            // UriFormatException before anything is built. The global settings are merged with a
            // configuration that sets only BasePath.
            this.Configuration = UiPath.IdentityServer.Client.Configuration.MergeConfigurations(
                UiPath.IdentityServer.Client.GlobalConfiguration.Instance,
                new Configuration { BasePath = basePath == null ? null : new Uri(basePath) }
            );
            // This constructor creates its own IdentityServerApi, so Dispose releases it. Its
            // BaseUri comes from the merged configuration, not straight from the argument.
            this.ApiClient = new UiPath.IdentityServer.Client.IdentityServerApi() { BaseUri = this.Configuration.BasePath };
            // One object serves both roles, and every request method in this class goes through
            // AsynchronousClient.
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = UiPath.IdentityServer.Client.Configuration.DefaultExceptionFactory;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScimUsers"/> class
        /// using Configuration object.
        /// </summary>
        /// <param name="configuration">An instance of Configuration.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentException"></exception>
        public ScimUsers(Configuration configuration)
        {
            // This null check comes before the merge, so a null configuration never reaches
            // MergeConfigurations.
            if (configuration == null) throw new ArgumentNullException("configuration");

            this.Configuration = UiPath.IdentityServer.Client.Configuration.MergeConfigurations(
                UiPath.IdentityServer.Client.GlobalConfiguration.Instance,
                configuration
            );
            this.ApiClient = new UiPath.IdentityServer.Client.IdentityServerApi() { BaseUri = this.Configuration.BasePath };
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = UiPath.IdentityServer.Client.Configuration.DefaultExceptionFactory;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScimUsers"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="asyncClient">The client interface for asynchronous API access.</param>
        /// <param name="configuration">The configuration object.</param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentException"></exception>
        public ScimUsers(UiPath.IdentityServer.Client.ISynchronousClient client, UiPath.IdentityServer.Client.IAsynchronousClient asyncClient, IReadableConfiguration configuration)
        {
            if (client == null) throw new ArgumentNullException("client");
            if (asyncClient == null) throw new ArgumentNullException("asyncClient");
            if (configuration == null) throw new ArgumentNullException("configuration");

            // ApiClient stays null in this constructor, so Dispose releases nothing. The caller
            // keeps ownership of the clients passed in. Configuration is used as given and is not
            // merged with GlobalConfiguration.Instance.
            this.AsynchronousClient = asyncClient;
            this.Configuration = configuration;
            this.ExceptionFactory = UiPath.IdentityServer.Client.Configuration.DefaultExceptionFactory;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScimUsers"/> class
        /// using the IdentityServerApi client
        /// </summary>
        /// <param name="apiClient">An instance of IdentityServerApi</param>
        /// <returns></returns>
        public ScimUsers(UiPath.IdentityServer.Client.IdentityServerApi apiClient) : this(apiClient, GlobalConfiguration.Instance) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScimUsers"/> class
        /// using the IdentityServerApi client
        /// </summary>
        /// <param name="apiClient">An instance of IdentityServerApi</param>
        /// <param name="configuration">An instance of Configuration</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public ScimUsers(UiPath.IdentityServer.Client.IdentityServerApi apiClient, IReadableConfiguration configuration)
        {
            if (apiClient == null) throw new ArgumentNullException("client");
            if (configuration == null) throw new ArgumentNullException("configuration");

            // ApiClient is not set here either, so the passed instance is not disposed by this
            // object and must be released by its owner.
            this.AsynchronousClient = apiClient;
            this.Configuration = configuration;
            this.ExceptionFactory = UiPath.IdentityServer.Client.Configuration.DefaultExceptionFactory;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScimUsers"/> class
        /// using a http client
        /// </summary>
        /// <param name="client">The http client.</param>
        /// <param name="basePath">The target service's base path in URL format.</param>
        /// <param name="handler">The http client handler.</param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentException"></exception>
        public ScimUsers(System.Net.Http.HttpClient client, string basePath, HttpClientHandler handler = null)
        {
            // basePath is not checked here; a null or relative value fails in the new Uri call
            // below.
            if (client is null) throw new ArgumentNullException("client");

            this.Configuration = UiPath.IdentityServer.Client.Configuration.MergeConfigurations(
              UiPath.IdentityServer.Client.GlobalConfiguration.Instance,
              new Configuration { BasePath = new Uri(basePath) }
             );

            // Credentials are passed as null. The request methods add the bearer header themselves
            // from Configuration.AccessToken. ApiClient is set, so Dispose acts on this wrapper.
            this.ApiClient = new UiPath.IdentityServer.Client.IdentityServerApi(client, null, null, true, handler, null) { BaseUri = this.Configuration.BasePath };

            this.AsynchronousClient = this.ApiClient;

            this.ExceptionFactory = UiPath.IdentityServer.Client.Configuration.DefaultExceptionFactory;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScimUsers"/> class
        /// using a http client
        /// </summary>
        /// <param name="client">The http client.</param>
        /// <param name="handler">The http client handler.</param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentException"></exception>
        public ScimUsers(HttpClient client, HttpClientHandler handler = null) : this(client, client.BaseAddress.ToString(), handler)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScimUsers"/> class
        /// using a http client
        /// </summary>
        /// <param name="client">The http client.</param>
        /// <param name="configuration">The configuration object.</param>
        /// <param name="handler">The http client handler.</param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentException"></exception>
        public ScimUsers(System.Net.Http.HttpClient client, UiPath.IdentityServer.Client.Configuration configuration, HttpClientHandler handler = null)
        {
            // configuration is checked before client, so when both are null the exception names
            // configuration.
            if (configuration is null) throw new ArgumentNullException("configuration");
            if (client is null) throw new ArgumentNullException("client");

            this.Configuration = UiPath.IdentityServer.Client.Configuration.MergeConfigurations(
            UiPath.IdentityServer.Client.GlobalConfiguration.Instance,
            configuration
           );

            // BaseUri comes from the merged configuration; client.BaseAddress is not consulted in
            // this constructor.
            ApiClient = new UiPath.IdentityServer.Client.IdentityServerApi(client, null, null, true, handler, null) { BaseUri = this.Configuration.BasePath };

            AsynchronousClient = ApiClient;

            this.ExceptionFactory = UiPath.IdentityServer.Client.Configuration.DefaultExceptionFactory;
        }
        #endregion Constructors

        #region IDisposable Support

        /// <summary>
        /// Disposes resources if they were created by us
        /// </summary>
        public void Dispose()
        {
            // Only ApiClient is disposed, not AsynchronousClient. Constructors that take an
            // existing client leave ApiClient null, so for them this call does nothing.
            ApiClient?.Dispose();
        }

        #endregion IDisposable Support

        /// <summary>
        /// Gets the API client.
        /// </summary>
        /// <value>An instance of the IdentityServerApi</value>
        public UiPath.IdentityServer.Client.IdentityServerApi ApiClient { get; set; }

        /// <summary>
        /// Gets the Asynchronous client.
        /// </summary>
        /// <value>An instance of the IAsynchronousClient</value>
        public UiPath.IdentityServer.Client.IAsynchronousClient AsynchronousClient { get; set; }

        /// <summary>
        /// Gets the base path.
        /// </summary>
        /// <returns>Base path.</returns>
        public Uri GetBasePath()
        {
            return this.Configuration.BasePath;
        }

        /// <summary>
        /// Gets or sets the configuration object
        /// </summary>
        /// <value>An instance of the Configuration</value>
        public UiPath.IdentityServer.Client.IReadableConfiguration Configuration { get; set; }

        /// <summary>
        /// Provides a factory method hook for the creation of exceptions.
        /// </summary>
        public UiPath.IdentityServer.Client.ExceptionFactory ExceptionFactory
        {
            get
            {
                // A delegate combined with += is accepted by the setter, but the next read throws
                // InvalidOperationException. The failure therefore shows up on first use, not at
                // assignment.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                {
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            // null is accepted here, and the getter then returns null without throwing.
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// Creates a user Creates a user in the identity server.   When creating the user,
        /// the user will be able to simultaneously register to its tenants if the flag
        /// sendWelcomeEmails is set to true. Otherwise, another call to the &quot;associate&quot;
        /// endpoint must be made for each tenant.
        /// </summary>
        /// <exception cref="Microsoft.Rest.HttpOperationException">Thrown when the operation returned an invalid status code</exception>
        /// <exception cref="Microsoft.Rest.SerializationException">Thrown when unable to deserialize the response</exception>
        /// <param name="createUserCommandSCIM"></param>
        /// <param name="customHeaders">Headers that will be added to request.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <return>A response object containing the response body and response headers.</return>
        public async System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<UiPath.IdentityServer.Client.Models.SCIMUserDTO>> CreateUsersWithHttpMessagesAsync(UiPath.IdentityServer.Client.Models.CreateUserCommandSCIM createUserCommandSCIM = default(UiPath.IdentityServer.Client.Models.CreateUserCommandSCIM), Dictionary<string, List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default)
        {
            // Headers are added in a fixed order: content type, accept, bearer token, then custom
            // headers. Later steps can overwrite earlier ones.
            UiPath.IdentityServer.Client.RequestOptions localVarRequestOptions = new UiPath.IdentityServer.Client.RequestOptions();

            string[] _contentTypes = new string[] {
                "application/json"
              };

            // to determine the Content-Type header
            string localVarHttpContentType = UiPath.IdentityServer.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            // The header is added only when ClientUtils returns a value for the listed types.
            if (localVarHttpContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            // The accept list is empty, so the Accept header depends entirely on what
            // SelectHeaderAccept returns for no entries.
            string[] _accepts = new string[] {
              };

            // to determine the Accept header
            string localVarHttpHeaderAccept = UiPath.IdentityServer.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // The parameter defaults to null, so a call without arguments sends a null body.
            localVarRequestOptions.Data = createUserCommandSCIM;

            // authentication (Bearer) required
            if (!string.IsNullOrEmpty(this.Configuration.AccessToken) && !localVarRequestOptions.HeaderParameters.ContainsKey("Authorization"))
            {
                // The bearer header is added only for a non-empty token. At this point no custom
                // header has been merged, so the ContainsKey test only sees the headers set above.
                localVarRequestOptions.HeaderParameters.Add("Authorization", "Bearer " + this.Configuration.AccessToken);
            }
            // Custom headers are merged after the bearer header and replace any existing key
            // wholesale. For example, a custom "Authorization" entry replaces "Bearer <token>",
            // and a custom "Content-Type" replaces "application/json". Values are swapped as whole
            // lists, not appended.
            if (customHeaders != null)
            {
                foreach(var item in customHeaders)
                {
                    if (localVarRequestOptions.HeaderParameters.ContainsKey(item.Key))
                        localVarRequestOptions.HeaderParameters[item.Key] = item.Value;
                    else
                        localVarRequestOptions.HeaderParameters.Add(item.Key, item.Value);
                }
            }

            // Both 201 and 400 count as accepted codes. A 400 returns normally through this method
            // rather than throwing.
            List<int> responseCodes = new List<int>() { 201, 400 };

            // The same list is handed to the client, so it is checked against the same accepted
            // set used below.
            localVarRequestOptions.ResponseStatusCodes = responseCodes;

            // make the HTTP request
            var localVarResponse = await this.AsynchronousClient.PostAsync<UiPath.IdentityServer.Client.Models.SCIMUserDTO>("/scim/users", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            // Any status outside the list, for example 409, becomes an HttpOperationException that
            // carries the response text.
            if (!responseCodes.Contains((int)localVarResponse.Response.StatusCode))
            {
                var exception = new Microsoft.Rest.HttpOperationException(string.Format("Operation returned an invalid status code '{0}'", localVarResponse.Response.StatusCode));

                var responseData = string.Empty;

                // The body is read once as a string. When there is no content, both wrappers get
                // an empty string.
                if (localVarResponse.Response.Content != null) responseData = await localVarResponse.Response.Content.ReadAsStringAsync().ConfigureAwait(false);

                exception.Request = new HttpRequestMessageWrapper(localVarResponse.Request, responseData);
                exception.Response = new HttpResponseMessageWrapper(localVarResponse.Response, responseData);

                throw exception;
            }
            return localVarResponse;
            
        }

        /// <summary>
        /// Deletes a user
        /// </summary>
        /// <exception cref="Microsoft.Rest.HttpOperationException">Thrown when the operation returned an invalid status code</exception>
        /// <exception cref="Microsoft.Rest.SerializationException">Thrown when unable to deserialize the response</exception>
        /// <param name="userId"></param>
        /// <param name="customHeaders">Headers that will be added to request.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <return>A response object containing the response body and response headers.</return>
        public async System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> DeleteUsersWithHttpMessagesAsync(string userId, Dictionary<string, List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default)
        {
            // verify the required parameter 'userId' is set
            if (userId == null)
                throw new ApiException(400, "Missing required parameter 'userId' when calling ScimUsers->DeleteUsers");

            // userId has already been checked for null, so the path parameter below always has a
            // value. An empty string still gets through.
            UiPath.IdentityServer.Client.RequestOptions localVarRequestOptions = new UiPath.IdentityServer.Client.RequestOptions();

            string[] _contentTypes = new string[] {
              };

            // to determine the Content-Type header
            string localVarHttpContentType = UiPath.IdentityServer.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarHttpContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            string[] _accepts = new string[] {
              };

            // to determine the Accept header
            string localVarHttpHeaderAccept = UiPath.IdentityServer.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // ParameterToString fills the {userId} placeholder in "/scim/users/{userId}".
            localVarRequestOptions.PathParameters.Add("userId", UiPath.IdentityServer.Client.ClientUtils.ParameterToString(userId)); // path parameter
            // authentication (Bearer) required
            if (!string.IsNullOrEmpty(this.Configuration.AccessToken) && !localVarRequestOptions.HeaderParameters.ContainsKey("Authorization"))
            {
                localVarRequestOptions.HeaderParameters.Add("Authorization", "Bearer " + this.Configuration.AccessToken);
            }
            if (customHeaders != null)
            {
                foreach(var item in customHeaders)
                {
                    if (localVarRequestOptions.HeaderParameters.ContainsKey(item.Key))
                        localVarRequestOptions.HeaderParameters[item.Key] = item.Value;
                    else
                        localVarRequestOptions.HeaderParameters.Add(item.Key, item.Value);
                }
            }

            // Only 200 is accepted. A 204 No Content reply would throw HttpOperationException
            // here.
            List<int> responseCodes = new List<int>() { 200 };

            localVarRequestOptions.ResponseStatusCodes = responseCodes;

            // make the HTTP request
            var localVarResponse = await this.AsynchronousClient.DeleteAsync("/scim/users/{userId}", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            // DeleteAsync is the non-generic call, so no body is deserialized. Only the status
            // decides the outcome.
            if (!responseCodes.Contains((int)localVarResponse.Response.StatusCode))
            {
                var exception = new Microsoft.Rest.HttpOperationException(string.Format("Operation returned an invalid status code '{0}'", localVarResponse.Response.StatusCode));

                var responseData = string.Empty;

                if (localVarResponse.Response.Content != null) responseData = await localVarResponse.Response.Content.ReadAsStringAsync().ConfigureAwait(false);

                exception.Request = new HttpRequestMessageWrapper(localVarResponse.Request, responseData);
                exception.Response = new HttpResponseMessageWrapper(localVarResponse.Response, responseData);

                throw exception;
            }
            return localVarResponse;
            
        }

        /// <summary>
        /// Gets paginated users with filtering support This endpoint is compatible with
        /// UiPath Automation Cloud.
        /// </summary>
        /// <exception cref="Microsoft.Rest.HttpOperationException">Thrown when the operation returned an invalid status code</exception>
        /// <exception cref="Microsoft.Rest.SerializationException">Thrown when unable to deserialize the response</exception>
        /// <param name="filter"></param>
        /// <param name="customHeaders">Headers that will be added to request.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <return>A response object containing the response body and response headers.</return>
        public async System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<UiPath.IdentityServer.Client.Models.SCIMUserFilteredResponse>> GetWithHttpMessagesAsync(string filter = default(string), Dictionary<string, List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default)
        {
            UiPath.IdentityServer.Client.RequestOptions localVarRequestOptions = new UiPath.IdentityServer.Client.RequestOptions();

            string[] _contentTypes = new string[] {
              };

            // to determine the Content-Type header
            string localVarHttpContentType = UiPath.IdentityServer.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarHttpContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            string[] _accepts = new string[] {
              };

            // to determine the Accept header
            string localVarHttpHeaderAccept = UiPath.IdentityServer.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // Only null skips the parameter; an empty filter is still sent as an empty query
            // value.
            if (filter != null)
            {
                localVarRequestOptions.QueryParameters.Add(UiPath.IdentityServer.Client.ClientUtils.ParameterToMultiMap("", "filter", filter));
            }
            // authentication (Bearer) required
            if (!string.IsNullOrEmpty(this.Configuration.AccessToken) && !localVarRequestOptions.HeaderParameters.ContainsKey("Authorization"))
            {
                localVarRequestOptions.HeaderParameters.Add("Authorization", "Bearer " + this.Configuration.AccessToken);
            }
            if (customHeaders != null)
            {
                foreach(var item in customHeaders)
                {
                    if (localVarRequestOptions.HeaderParameters.ContainsKey(item.Key))
                        localVarRequestOptions.HeaderParameters[item.Key] = item.Value;
                    else
                        localVarRequestOptions.HeaderParameters.Add(item.Key, item.Value);
                }
            }

            // Unlike the single-user GET, a 400 here is not accepted and throws
            // HttpOperationException.
            List<int> responseCodes = new List<int>() { 200  };

            localVarRequestOptions.ResponseStatusCodes = responseCodes;

            // make the HTTP request
            var localVarResponse = await this.AsynchronousClient.GetAsync<UiPath.IdentityServer.Client.Models.SCIMUserFilteredResponse>("/scim/users", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            if (!responseCodes.Contains((int)localVarResponse.Response.StatusCode))
            {
                var exception = new Microsoft.Rest.HttpOperationException(string.Format("Operation returned an invalid status code '{0}'", localVarResponse.Response.StatusCode));

                var responseData = string.Empty;

                if (localVarResponse.Response.Content != null) responseData = await localVarResponse.Response.Content.ReadAsStringAsync().ConfigureAwait(false);

                exception.Request = new HttpRequestMessageWrapper(localVarResponse.Request, responseData);
                exception.Response = new HttpResponseMessageWrapper(localVarResponse.Response, responseData);

                throw exception;
            }
            return localVarResponse;
            
        }

        /// <summary>
        /// Gets a user
        /// </summary>
        /// <exception cref="Microsoft.Rest.HttpOperationException">Thrown when the operation returned an invalid status code</exception>
        /// <exception cref="Microsoft.Rest.SerializationException">Thrown when unable to deserialize the response</exception>
        /// <param name="userId"></param>
        /// <param name="customHeaders">Headers that will be added to request.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <return>A response object containing the response body and response headers.</return>
        public async System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<UiPath.IdentityServer.Client.Models.SCIMUserDTO>> GetUsersWithHttpMessagesAsync(string userId, Dictionary<string, List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default)
        {
            // verify the required parameter 'userId' is set
            if (userId == null)
                throw new ApiException(400, "Missing required parameter 'userId' when calling ScimUsers->GetUsers");

            UiPath.IdentityServer.Client.RequestOptions localVarRequestOptions = new UiPath.IdentityServer.Client.RequestOptions();

            string[] _contentTypes = new string[] {
              };

            // to determine the Content-Type header
            string localVarHttpContentType = UiPath.IdentityServer.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarHttpContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            string[] _accepts = new string[] {
              };

            // to determine the Accept header
            string localVarHttpHeaderAccept = UiPath.IdentityServer.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            localVarRequestOptions.PathParameters.Add("userId", UiPath.IdentityServer.Client.ClientUtils.ParameterToString(userId)); // path parameter
            // authentication (Bearer) required
            if (!string.IsNullOrEmpty(this.Configuration.AccessToken) && !localVarRequestOptions.HeaderParameters.ContainsKey("Authorization"))
            {
                localVarRequestOptions.HeaderParameters.Add("Authorization", "Bearer " + this.Configuration.AccessToken);
            }
            if (customHeaders != null)
            {
                foreach(var item in customHeaders)
                {
                    if (localVarRequestOptions.HeaderParameters.ContainsKey(item.Key))
                        localVarRequestOptions.HeaderParameters[item.Key] = item.Value;
                    else
                        localVarRequestOptions.HeaderParameters.Add(item.Key, item.Value);
                }
            }

            // 400 is accepted alongside 200, so a rejected lookup is returned as a normal response
            // rather than thrown.
            List<int> responseCodes = new List<int>() { 200, 400 };

            localVarRequestOptions.ResponseStatusCodes = responseCodes;

            // make the HTTP request
            var localVarResponse = await this.AsynchronousClient.GetAsync<UiPath.IdentityServer.Client.Models.SCIMUserDTO>("/scim/users/{userId}", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            if (!responseCodes.Contains((int)localVarResponse.Response.StatusCode))
            {
                var exception = new Microsoft.Rest.HttpOperationException(string.Format("Operation returned an invalid status code '{0}'", localVarResponse.Response.StatusCode));

                var responseData = string.Empty;

                if (localVarResponse.Response.Content != null) responseData = await localVarResponse.Response.Content.ReadAsStringAsync().ConfigureAwait(false);

                exception.Request = new HttpRequestMessageWrapper(localVarResponse.Request, responseData);
                exception.Response = new HttpResponseMessageWrapper(localVarResponse.Response, responseData);

                throw exception;
            }
            return localVarResponse;
            
        }

        /// <summary>
        /// Updates a user&#39;s email addresses This endpoint only supports changes to externalId,
        /// userName and emails.addresses paths. This endpoint is compatible with UiPath Automation
        /// Cloud.
        /// </summary>
        /// <exception cref="Microsoft.Rest.HttpOperationException">Thrown when the operation returned an invalid status code</exception>
        /// <exception cref="Microsoft.Rest.SerializationException">Thrown when unable to deserialize the response</exception>
        /// <param name="userId"></param>
        /// <param name="updateUserCommandSCIM"></param>
        /// <param name="customHeaders">Headers that will be added to request.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <return>A response object containing the response body and response headers.</return>
        public async System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<UiPath.IdentityServer.Client.Models.SCIMUserDTO>> UpdateUsersWithHttpMessagesAsync(string userId, UiPath.IdentityServer.Client.Models.UpdateUserCommandSCIM updateUserCommandSCIM = default(UiPath.IdentityServer.Client.Models.UpdateUserCommandSCIM), Dictionary<string, List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default)
        {
            // verify the required parameter 'userId' is set
            if (userId == null)
                throw new ApiException(400, "Missing required parameter 'userId' when calling ScimUsers->UpdateUsers");

            UiPath.IdentityServer.Client.RequestOptions localVarRequestOptions = new UiPath.IdentityServer.Client.RequestOptions();

            string[] _contentTypes = new string[] {
                "application/json"
              };

            // to determine the Content-Type header
            string localVarHttpContentType = UiPath.IdentityServer.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarHttpContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            string[] _accepts = new string[] {
              };

            // to determine the Accept header
            string localVarHttpHeaderAccept = UiPath.IdentityServer.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            localVarRequestOptions.PathParameters.Add("userId", UiPath.IdentityServer.Client.ClientUtils.ParameterToString(userId)); // path parameter
            // The body is set after the path parameter. Its order relative to the headers does not
            // matter, because custom headers touch only HeaderParameters.
            localVarRequestOptions.Data = updateUserCommandSCIM;
            // authentication (Bearer) required
            if (!string.IsNullOrEmpty(this.Configuration.AccessToken) && !localVarRequestOptions.HeaderParameters.ContainsKey("Authorization"))
            {
                localVarRequestOptions.HeaderParameters.Add("Authorization", "Bearer " + this.Configuration.AccessToken);
            }
            if (customHeaders != null)
            {
                foreach(var item in customHeaders)
                {
                    if (localVarRequestOptions.HeaderParameters.ContainsKey(item.Key))
                        localVarRequestOptions.HeaderParameters[item.Key] = item.Value;
                    else
                        localVarRequestOptions.HeaderParameters.Add(item.Key, item.Value);
                }
            }

            // 200 and 400 are both accepted for the PATCH, matching GetUsers and differing from
            // Delete.
            List<int> responseCodes = new List<int>() { 200, 400 };

            localVarRequestOptions.ResponseStatusCodes = responseCodes;

            // make the HTTP request
            var localVarResponse = await this.AsynchronousClient.PatchAsync<UiPath.IdentityServer.Client.Models.SCIMUserDTO>("/scim/users/{userId}", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            if (!responseCodes.Contains((int)localVarResponse.Response.StatusCode))
            {
                var exception = new Microsoft.Rest.HttpOperationException(string.Format("Operation returned an invalid status code '{0}'", localVarResponse.Response.StatusCode));

                var responseData = string.Empty;

                if (localVarResponse.Response.Content != null) responseData = await localVarResponse.Response.Content.ReadAsStringAsync().ConfigureAwait(false);

                exception.Request = new HttpRequestMessageWrapper(localVarResponse.Request, responseData);
                exception.Response = new HttpResponseMessageWrapper(localVarResponse.Response, responseData);

                throw exception;
            }
            return localVarResponse;
            
        }

    }
}
