using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace UiPath.Service.Core.Utils
{
    public static class HttpClientExtensions
    {
        public static readonly MediaTypeWithQualityHeaderValue JsonMediaTypeHeader = new MediaTypeWithQualityHeaderValue("application/json");

        /// <summary>The response, once its status is a success; else HttpRequestException.</summary>
        public static async Task<HttpResponseMessage> MustSucceed(this Task<HttpResponseMessage> request)
        {
            var response = await request;
            try
            {
                return response.EnsureSuccessStatusCode();
            }
            catch
            {
                response.Dispose();
                throw;
            }
        }

        /// <summary>
        /// The identity authority that a server names when it refuses an anonymous call: the
        /// authorization_uri (or authority) of its Bearer challenge; null when it names none.
        /// </summary>
        public static string GetAuthorityUrl(this HttpResponseMessage response)
        {
            var challenge = response.Headers.WwwAuthenticate.FirstOrDefault(h => string.Equals(h.Scheme, "Bearer", StringComparison.OrdinalIgnoreCase));
            if (challenge?.Parameter == null)
                return null;
            foreach (var part in challenge.Parameter.Split(','))
            {
                var pair = part.Split(new[] { '=' }, 2);
                var name = pair[0].Trim();
                if (pair.Length == 2 && (name.Equals("authorization_uri", StringComparison.OrdinalIgnoreCase) || name.Equals("authority", StringComparison.OrdinalIgnoreCase)))
                    return pair[1].Trim().Trim('"');
            }
            return null;
        }

        /// <summary>The address joined with a relative path, with one slash between.</summary>
        public static string Combine(this string baseUrl, string relative) => UriHelpers.Combine(baseUrl, relative);
    }

    public static class UriHelpers
    {
        public static string Combine(string baseUrl, string relative) => baseUrl.TrimEnd('/') + "/" + relative.TrimStart('/');
    }

    public static class HttpExceptions
    {
        /// <summary>
        /// Runs the call; a failed request comes back with the address or status it failed on in
        /// its message.
        /// </summary>
        public static async Task<T> Improve<T>(Func<Task<T>> call)
        {
            try
            {
                return await call();
            }
            catch (HttpRequestException e)
            {
                var inner = e.InnerException?.Message;
                throw new HttpRequestException(inner == null ? e.Message : $"{e.Message} {inner}", e);
            }
            catch (TaskCanceledException e) when (!e.CancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException("The server did not answer in time.", e);
            }
        }
    }
}
