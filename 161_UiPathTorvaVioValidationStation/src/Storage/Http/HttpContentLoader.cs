/*
 * Downloads a URL with one HttpClient owned by the loader and wraps the response body as Content.
 * A 404 becomes null and other failures throw.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.TorvaVio.Data;

namespace UiPath.TorvaVio.ValidationStation.Storage.Http
{
    internal class HttpContentLoader : IDisposable
    {
        /// <summary>
        /// One client is shared by all Load calls for the loader's lifetime and is released by
        /// Dispose.
        /// </summary>
        private readonly HttpClient _httpClient = new HttpClient();

        public async Task<Content> Load(string id, Uri contentUrl, CancellationToken token)
        {
            using (HttpResponseMessage response = await _httpClient.GetAsync(contentUrl, token).ConfigureAwait(false))
            {
                // A missing resource yields null instead of an exception.
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    return null;
                }

                // Any other non-success status throws HttpRequestException here, before the body
                // is read.
                response.EnsureSuccessStatusCode();
                // The id and token are bundled into an OperationContext because content creation
                // takes a context, not separate values.
                var context = new OperationContext(id, token);
                // The stream and response are disposed only after the awaited content creation has
                // completed.
                using (Stream stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                {
                    var contentType = response.Content.Headers.ContentType.ToString();
                    return await Content.CreateContentFromStreamAsync(context, stream, contentType).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// https://docs.microsoft.com/en-us/dotnet/standard/garbage-collection/implementing-dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _httpClient?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
