using System;
using System.Net;

namespace UiPath.Bootstrapper.UI.Validations
{
    /// <summary>
    /// Checks that the identity service answers under the public address after an install. IIS
    /// answers a server error when the ASP.NET Core module that hosts it is missing or broken,
    /// which needs the hosting bundle installed again.
    /// </summary>
    public class IdentityEndpointAccessValidator
    {
        public const string IdentityPath = "identity/.well-known/openid-configuration";

        private readonly InstallManager _installManager;

        public IdentityEndpointAccessValidator(InstallManager installManager)
        {
            _installManager = installManager;
        }

        /// <summary>
        /// How the request is sent; tests hand in their own.
        /// </summary>
        internal Func<Uri, HttpStatusCode> GetStatusCode { get; set; } = Request;

        public EndpointConnectionResult IsIdentityEndpointConnectionAvailable(string publicUrl)
        {
            try
            {
                var endpoint = new Uri(new Uri(publicUrl.TrimEnd('/') + "/"), IdentityPath);
                var status = GetStatusCode(endpoint);
                _installManager?.LogEvent("Identity Endpoint check", $"{endpoint}: {(int)status}");

                if (status == HttpStatusCode.OK)
                {
                    return EndpointConnectionResult.Ok;
                }

                return status == HttpStatusCode.InternalServerError || status == HttpStatusCode.BadGateway
                    ? EndpointConnectionResult.AspNetCoreModuleNotInstalled
                    : EndpointConnectionResult.NotOk;
            }
            catch (Exception e)
            {
                _installManager?.LogEvent("Identity Endpoint check", e.Message);
                return EndpointConnectionResult.NotOk;
            }
        }

        private static HttpStatusCode Request(Uri endpoint)
        {
            var request = (HttpWebRequest)WebRequest.Create(endpoint);
            request.Timeout = 30000;
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    return response.StatusCode;
                }
            }
            catch (WebException e) when (e.Response is HttpWebResponse response)
            {
                using (response)
                {
                    return response.StatusCode;
                }
            }
        }
    }
}
