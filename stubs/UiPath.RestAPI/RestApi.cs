// Stand-in for the maker's REST helper library: GET requests against the server of the signed-in
// connection, with its bearer token and the default headers added so far. It does the real
// requests over RestSharp; a failed request comes back as a response with its status, not as an
// exception.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RestSharp;
using UiPath.Studio.OnlineServices.Models;

namespace UiPath.RestAPI
{
    public interface IRestApi
    {
        /// <summary>Adds a header to every later request; a header added again takes the new value.</summary>
        void AddHeader(string name, string value);

        /// <summary>GET of <paramref name="relativePath"/> under the connection's server address.</summary>
        Task<IRestResponse> ExecuteGetRequestAsync(IOnlineServicesConnectionSettings connectionSettings, string relativePath);
    }

    public class RestApi : IRestApi
    {
        private readonly Dictionary<string, string> _defaultHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public void AddHeader(string name, string value)
        {
            lock (_defaultHeaders)
            {
                _defaultHeaders[name] = value;
            }
        }

        public Task<IRestResponse> ExecuteGetRequestAsync(IOnlineServicesConnectionSettings connectionSettings, string relativePath)
        {
            var client = new RestClient(OnlineServicesConnectionSettings.GetResourceUrl(connectionSettings.ServerUrl, relativePath));
            var request = new RestRequest(Method.GET);
            if (!string.IsNullOrEmpty(connectionSettings.BearerToken))
            {
                request.AddHeader("Authorization", "Bearer " + connectionSettings.BearerToken);
            }

            lock (_defaultHeaders)
            {
                foreach (var header in _defaultHeaders)
                {
                    request.AddHeader(header.Key, header.Value ?? string.Empty);
                }
            }

            return client.ExecuteAsync(request);
        }
    }
}
