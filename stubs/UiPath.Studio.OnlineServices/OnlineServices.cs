// Stand-in for the online services client: the settings of the signed-in cloud connection, the
// service that reports them, the repository of the cloud services refreshed with them, the user
// operations, and the client that calls the cloud APIs. The studio implements the services
// (sign-in is not rebuilt here); these are their contracts, with the settings and the repository.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.OnlineServices.Models;

namespace UiPath.Studio.OnlineServices.Models
{
    /// <summary>Relative addresses of the cloud APIs; format strings where they take arguments.</summary>
    public class OnlineServicesUrls
    {
        /// <summary>The autopilot services of the workflow fix, the code fix and the code generation.</summary>
        public string FixWorkflowUrl { get; set; }

        public string CodeFixUrl { get; set; }

        public string CodeGenerationUrl { get; set; }

        /// <summary>The documentation search under the tenant.</summary>
        public string DocumentationSearchUrl { get; set; }

        /// <summary>Takes the organization id ({0}) and the entitlement name ({1}).</summary>
        public string EntitlementsApiUrl { get; set; }

        /// <summary>The web designer's application under the organization.</summary>
        public string StudioWebUrl { get; set; }

        /// <summary>The solutions service under the organization.</summary>
        public string SolutionsUrl { get; set; }

        /// <summary>The server's pages of a folder's assets, queues and processes; they take the folder id ({0}).</summary>
        public string AssetsPageUrl { get; set; }

        public string QueuesPageUrl { get; set; }

        public string ProcessesPageUrl { get; set; }

        /// <summary>The server's page of a folder's jobs; it takes the folder id ({0}).</summary>
        public string JobsPageUrlTemplate { get; set; }

        /// <summary>The service that writes an expression from a description.</summary>
        public string GenerateExpressionUrl { get; set; }
    }

    public static class OnlineServicesConnectionSettingsExtensions
    {
        /// <summary>The absolute address of a resource of the tenant (the server address, then the relative path).</summary>
        public static string GetResourceUrl(this IOnlineServicesConnectionSettings settings, string relativeUrl) =>
            OnlineServicesConnectionSettings.GetResourceUrl(settings.ServerUrl, relativeUrl);

        /// <summary>
        /// The absolute address of a cloud service under the organization (the tenant goes in the request),
        /// as an application's address.
        /// </summary>
        public static string GetServiceUrl(this IOnlineServicesConnectionSettings settings, string relativeUrl) =>
            settings.GetAppUrl(relativeUrl);
    }

    /// <summary>The address of the tenant that a connection is to.</summary>
    public interface IConnectionSettings
    {
        string ServerUrl { get; }
    }

    public interface IOnlineServicesConnectionSettings : IConnectionSettings
    {
        string OrganizationId { get; }

        /// <summary>The signed-in user's email address.</summary>
        string UserEmailAddress { get; }

        /// <summary>The signed-in user's first name; null when unknown.</summary>
        string UserFirstName { get; }

        OnlineServicesUrls OnlineServicesUrls { get; }

        /// <summary>The absolute address of a relative API address under this connection.</summary>
        string GetAppUrl(string relativeUrl);

        /// <summary>True when the settings name a server to connect to.</summary>
        bool HasData { get; }

        /// <summary>The tenant's address on the server (organization, then tenant, as the last segments).</summary>
        string ServerUrl { get; }

        bool IsCloud { get; }

        string BearerToken { get; }

        string Organization { get; }

        string TenantId { get; }

        string Tenant { get; }

        /// <summary>The state of the connection when the settings were read.</summary>
        ConnectionStatus Status { get; }
    }

    public class OnlineServicesConnectionSettings : IOnlineServicesConnectionSettings
    {
        public string ServerUrl { get; set; }

        public string BearerToken { get; set; }

        public string OrganizationId { get; set; }

        public string UserEmailAddress { get; set; }

        public string UserFirstName { get; set; }

        public string Organization { get; set; }

        public string TenantId { get; set; }

        public string Tenant { get; set; }

        public ConnectionStatus Status { get; set; }

        public bool IsCloud { get; set; }

        public OnlineServicesUrls OnlineServicesUrls { get; set; } = new OnlineServicesUrls();

        public bool HasData => !string.IsNullOrEmpty(ServerUrl);

        /// <summary>
        /// The application address under the organization: the server address without its last
        /// segment (the tenant), then the relative address.
        /// </summary>
        public string GetAppUrl(string relativeUrl)
        {
            var tenantUrl = (ServerUrl ?? string.Empty).TrimEnd('/');
            var lastSlash = tenantUrl.LastIndexOf('/');
            var organizationUrl = lastSlash > tenantUrl.IndexOf("//", StringComparison.Ordinal) + 1 ? tenantUrl.Substring(0, lastSlash) : tenantUrl;
            return GetResourceUrl(organizationUrl, relativeUrl);
        }

        /// <summary>
        /// Joins a base address and a relative path with one slash between them; an empty path gives
        /// the base address.
        /// </summary>
        public static string GetResourceUrl(string baseUrl, string relativePath)
        {
            var trimmedBase = (baseUrl ?? string.Empty).TrimEnd('/');
            if (string.IsNullOrEmpty(relativePath))
            {
                return trimmedBase;
            }

            return trimmedBase + "/" + relativePath.TrimStart('/');
        }
    }

    public enum ConnectionStatus
    {
        NotConfigured,
        NotConnected,
        Connected,
        Ready,
        ServiceUnavailable,
        RobotError,
        /// <summary>A user is signed in to the cloud connection.</summary>
        SignedIn,
        /// <summary>The connection was lost or could not be read.</summary>
        Disconnected
    }

    public class ConnectionStatusEventArgs : EventArgs
    {
        public ConnectionStatusEventArgs()
        {
        }

        public ConnectionStatusEventArgs(ConnectionStatus status) : this(status, null)
        {
        }

        public ConnectionStatusEventArgs(ConnectionStatus status, string exceptionMessage)
        {
            Status = status;
            ExceptionMessage = exceptionMessage;
        }

        /// <summary>The status, with the connection's settings as they are now.</summary>
        public ConnectionStatusEventArgs(ConnectionStatus status, string exceptionMessage, IOnlineServicesConnectionSettings settings)
            : this(status, exceptionMessage)
        {
            Settings = settings;
        }

        public ConnectionStatus Status { get; }

        public string ExceptionMessage { get; }

        /// <summary>The connection's settings; null when the event gives none.</summary>
        public IOnlineServicesConnectionSettings Settings { get; }
    }

    public class UserOperationsEventArgs : EventArgs
    {
    }

    /// <summary>Thrown by the cloud API client for a response that is not a success.</summary>
    public class CloudHttpException : Exception
    {
        public CloudHttpException(HttpStatusCode statusCode, string message) : base(message)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }

    public static class CloudHttpExceptionExtensions
    {
        /// <summary>True when the exception, or one it wraps, is a 503 answer of a cloud API; false for null.</summary>
        public static bool IsServiceUnavailable(this Exception exception) => HasStatus(exception, HttpStatusCode.ServiceUnavailable);

        /// <summary>True when the exception, or one it wraps, is a 401 answer of a cloud API; false for null.</summary>
        public static bool IsUnauthorized(this Exception exception) => HasStatus(exception, HttpStatusCode.Unauthorized);

        private static bool HasStatus(Exception exception, HttpStatusCode statusCode)
        {
            for (var e = exception; e != null; e = e.InnerException)
            {
                if (e is CloudHttpException cloudException && cloudException.StatusCode == statusCode)
                {
                    return true;
                }
            }

            return false;
        }
    }
}

namespace UiPath.Studio.OnlineServices.Services
{
    public interface IConnectionSettingsService
    {
        event EventHandler<ConnectionStatusEventArgs> ConnectionChanged;

        event EventHandler<ConnectionStatusEventArgs> StatusChanged;

        ConnectionStatus Status { get; }

        Task<IOnlineServicesConnectionSettings> GetCurrentSettings(CancellationToken cancellationToken = default);

        /// <summary>The settings last read, without reading them again.</summary>
        Task<IOnlineServicesConnectionSettings> GetSettingsAsync();

        /// <summary>
        /// Reads the settings again. When the server address changed, <paramref name="confirmNewServerUrl"/>
        /// is asked whether to switch; its false keeps the previous settings.
        /// </summary>
        Task<IOnlineServicesConnectionSettings> RefreshAsync(Func<bool> confirmNewServerUrl = null, CancellationToken cancellationToken = default);
    }

    /// <summary>A service whose data comes from the cloud connection.</summary>
    public interface ICloudService
    {
        Task RefreshAsync(IOnlineServicesConnectionSettings connectionSettings, CancellationToken cancellationToken = default);
    }

    public interface ICloudServicesRepository
    {
        void RegisterService(ICloudService service);

        /// <summary>Refreshes every registered service with the settings, one after the other.</summary>
        Task RefreshAllAsync(IOnlineServicesConnectionSettings connectionSettings, CancellationToken cancellationToken = default);

        /// <summary>The first registered service of the type; null when there is none.</summary>
        T GetService<T>() where T : class;
    }

    public class CloudServicesRepository : ICloudServicesRepository
    {
        private readonly List<ICloudService> _services = new List<ICloudService>();

        public void RegisterService(ICloudService service)
        {
            lock (_services)
            {
                if (service != null && !_services.Contains(service))
                {
                    _services.Add(service);
                }
            }
        }

        public async Task RefreshAllAsync(IOnlineServicesConnectionSettings connectionSettings, CancellationToken cancellationToken = default)
        {
            ICloudService[] services;
            lock (_services)
            {
                services = _services.ToArray();
            }

            foreach (var service in services)
            {
                cancellationToken.ThrowIfCancellationRequested();
                await service.RefreshAsync(connectionSettings, cancellationToken);
            }
        }

        public T GetService<T>() where T : class
        {
            lock (_services)
            {
                return _services.OfType<T>().FirstOrDefault();
            }
        }
    }

    public enum UserInfoState
    {
        LoggedOut,
        Loading,
        LoggedIn
    }

    public class UserInfoWrapper
    {
        public UserInfoState State { get; set; }
    }

    /// <summary>Where the user signs in: the cloud or server address.</summary>
    public class SignInParameters
    {
        public SignInParameters(string serviceUrl)
        {
            ServiceUrl = serviceUrl;
        }

        public string ServiceUrl { get; }
    }

    public interface IUserOperationsService
    {
        event EventHandler<UserOperationsEventArgs> UserOperationsReceived;

        /// <summary>Raised when the sign-in in the browser asks for the studio's window.</summary>
        event EventHandler BringToFront;

        /// <summary>Whether the user may sign in interactively (else only a machine key connects).</summary>
        Task<bool> IsInteractiveConnectEnabled();

        /// <summary>The sign-in address the configuration gives; null or empty when it gives none.</summary>
        Task<string> GetConfigServiceUrl();

        Task<UiPath.Oidc.UserInfo> SignIn(SignInParameters parameters);

        /// <summary>The tenants of the organisation that the user signed in to.</summary>
        Task<IReadOnlyCollection<UiPath.Studio.Contracts.Services.Platform.Tenant>> GetTenants();

        Task ConnectToOrchestrator(UiPath.Studio.Contracts.Services.Platform.Tenant tenant);

        /// <summary>The signed-in user's information; null before any was received.</summary>
        UserInfoWrapper UserInfoWrapper { get; }

        bool HasLoggedInUser();
    }

    public interface ICloudApiClient
    {
        /// <summary>Throws <see cref="CloudHttpException"/> when the response is not a success.</summary>
        Task<HttpResponseMessage> GetAsync(string url);

        /// <summary>
        /// Sends the request with the signed-in user's token and the headers given, and reads the
        /// JSON answer as <typeparamref name="T"/>; a zero timeout keeps the client's own.
        /// Throws <see cref="CloudHttpException"/> when the response is not a success.
        /// </summary>
        Task<T> RequestAsync<T>(Uri uri, HttpMethod method, HttpContent content = null, TimeSpan timeout = default, IDictionary<string, string> headers = null, CancellationToken cancellationToken = default);

        /// <summary>Sends a DELETE with the signed-in user's token; throws as the other requests do.</summary>
        Task DeleteAsync(Uri uri);

        /// <summary>Every response passes through the handler, which hands it back or throws.</summary>
        void SetStatusCodeHandler(Func<HttpResponseMessage, Task<HttpResponseMessage>> handler);

        /// <summary>A header sent with every request.</summary>
        void AddDefaultRequestHeader(string name, string value);
    }

    public static class ConnectionSettingsServiceExtensions
    {
        /// <summary>The settings read again from the connection, not the ones last read.</summary>
        public static Task<IOnlineServicesConnectionSettings> GetFreshSettings(this IConnectionSettingsService service) => service.RefreshAsync();
    }

    public static class CloudApiClientExtensions
    {
        /// <summary>
        /// Sends the request as <see cref="ICloudApiClient.RequestAsync{T}"/> does; the JSON answer comes back as its text
        /// (null for an empty answer), for callers that read it themselves or not at all.
        /// </summary>
        public static async Task<string> RequestAsync(this ICloudApiClient client, Uri uri, HttpMethod method, HttpContent content, TimeSpan timeout, IDictionary<string, string> headers, CancellationToken cancellationToken = default)
        {
            var answer = await client.RequestAsync<Newtonsoft.Json.Linq.JToken>(uri, method, content, timeout, headers, cancellationToken);
            return answer?.ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}

namespace UiPath.Studio.Contracts.Services.Platform
{
    /// <summary>A tenant of the cloud organisation that the user signed in to.</summary>
    public class Tenant
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public override string ToString() => Name;
    }
}
