using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using Microsoft.Rest.Serialization;

namespace UiPath.DocumentUnderstanding.Persistence
{
    /// <summary>
    /// Sends one request of an operation group through its client's HTTP pipeline: the route is
    /// relative to BaseUri, bodies and answers are JSON under the client's settings, and a status
    /// other than success throws HttpOperationException carrying the request and the response.
    /// </summary>
    internal static class WebApiRequest
    {
        public static string Query(params (string Name, string Value)[] parameters)
        {
            var given = parameters.Where(p => p.Value != null)
                .Select(p => $"{p.Name}={Uri.EscapeDataString(p.Value)}").ToList();
            return given.Count == 0 ? string.Empty : "?" + string.Join("&", given);
        }

        public static async Task<T> SendAsync<T>(UiPathWebApi client, HttpMethod method, string route, object body,
            CancellationToken cancellationToken)
        {
            var baseUrl = client.BaseUri.AbsoluteUri;
            var url = new Uri(new Uri(baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/"), route);
            var request = new HttpRequestMessage(method, url);
            string requestContent = null;
            if (body != null)
            {
                requestContent = SafeJsonConvert.SerializeObject(body, client.SerializationSettings);
                request.Content = new StringContent(requestContent, Encoding.UTF8, "application/json");
            }

            if (client.Credentials != null)
            {
                await client.Credentials.ProcessHttpRequestAsync(request, cancellationToken).ConfigureAwait(false);
            }

            var response = await client.HttpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
            var responseContent = response.Content == null
                ? null
                : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                var exception = new HttpOperationException(
                    $"Operation returned an invalid status code '{response.StatusCode}'")
                {
                    Request = new HttpRequestMessageWrapper(request, requestContent),
                    Response = new HttpResponseMessageWrapper(response, responseContent)
                };
                request.Dispose();
                response.Dispose();
                throw exception;
            }

            request.Dispose();
            response.Dispose();
            return string.IsNullOrEmpty(responseContent)
                ? default
                : SafeJsonConvert.DeserializeObject<T>(responseContent, client.DeserializationSettings);
        }
    }
}
