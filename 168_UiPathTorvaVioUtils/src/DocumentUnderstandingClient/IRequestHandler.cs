/*
 * Wraps an outgoing HTTP request; the implementer decides how and when to invoke the sender
 * delegate it is given.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UiPath.TorvaVio.Utils.DocumentUnderstandingClient
{
    internal interface IRequestHandler
    {
        Task<HttpResponseMessage> HandleRequest(HttpRequestMessage requestMessage, Func<HttpRequestMessage, Task<HttpResponseMessage>> requestSender);
    }
}
