/*
 * Wraps a message handler in an HttpClient with a fixed base address. A null, relative or
 * malformed address throws from the Uri constructor.
 */
using System;
using System.Net.Http;
using UiPath.CommandLine.Core.IdentityHandlers.Handlers;

namespace UiPath.CommandLine.Core.IdentityHandlers.Extensions
{
    public static class HttpClientHandlerExtensions
    {
        public static HttpClient CreateHttpClient(this HttpMessageHandler handler, string baseAddress)
        {
            return new HttpClient(handler)
            {
                BaseAddress = new Uri(baseAddress),
            };
        }
    }
}
