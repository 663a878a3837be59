/*
 * A request handler that adds a fixed set of headers to each outgoing request and then passes the
 * request on, either to a next handler in a chain or straight to the supplied sender.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UiPath.TorvaVio.Utils.DocumentUnderstandingClient
{
    internal class AddCustomHeadersHandler : IRequestHandler
    {
        private readonly IDictionary<string, string> _headers;
        private IRequestHandler _delegatingHandler;

        public AddCustomHeadersHandler(
            IDictionary<string, string> headers,
            IRequestHandler delegatingHandler)
        {
            _headers = headers;
            _delegatingHandler = delegatingHandler;
        }

        public Task<HttpResponseMessage> HandleRequest(HttpRequestMessage requestMessage, System.Func<HttpRequestMessage, Task<HttpResponseMessage>> requestSender)
        {
            if (_headers != null && _headers.Any())
            {
                foreach (var pair in _headers)
                {
                    requestMessage.Headers.Add(pair.Key, pair.Value);
                }
            }

            // When a next handler is set, it takes over and is responsible for eventually calling
            // requestSender; otherwise the request is sent directly.
            if (_delegatingHandler != null)
            {
                return _delegatingHandler.HandleRequest(requestMessage, requestSender);
            }

            return requestSender(requestMessage);
        }
    }
}
