// Stand-in for the online services client: the settings of the signed-in cloud connection, the
// service that reports them, and the client that calls the cloud APIs. The studio implements the
// services (sign-in is not rebuilt here); these are their contracts.
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using UiPath.Studio.OnlineServices.Models;

namespace UiPath.Studio.OnlineServices.Models
{
    /// <summary>Relative addresses of the cloud APIs; format strings where they take arguments.</summary>
    public class OnlineServicesUrls
    {
        /// <summary>Takes the organization id ({0}) and the entitlement name ({1}).</summary>
        public string EntitlementsApiUrl { get; set; }
    }

    public interface IOnlineServicesConnectionSettings
    {
        string OrganizationId { get; }

        OnlineServicesUrls OnlineServicesUrls { get; }

        /// <summary>The absolute address of a relative API address under this connection.</summary>
        string GetAppUrl(string relativeUrl);
    }

    public class ConnectionStatusEventArgs : EventArgs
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
}

namespace UiPath.Studio.OnlineServices.Services
{
    public interface IConnectionSettingsService
    {
        event EventHandler<ConnectionStatusEventArgs> ConnectionChanged;

        Task<IOnlineServicesConnectionSettings> GetCurrentSettings();
    }

    public interface ICloudApiClient
    {
        /// <summary>Throws <see cref="CloudHttpException"/> when the response is not a success.</summary>
        Task<HttpResponseMessage> GetAsync(string url);
    }
}
