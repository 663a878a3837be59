/*
 * A request handler that can tag each request with correlation and prediction id headers before
 * sending it unchanged through the supplied sender.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UiPath.TorvaVio.Utils.DocumentUnderstandingClient
{
    internal class NoopRequestHandler : IRequestHandler
    {
        private readonly string _correlationId;
        private readonly string _predictionId;

        /// <summary>
        /// Sends requests as they are, with no ids.
        /// </summary>
        public NoopRequestHandler()
            : this(null, null)
        {
        }

        /// <summary>
        /// Either id may be null or empty, and then its header is left out; with both null, it
        /// behaves like the parameterless constructor.
        /// </summary>
        public NoopRequestHandler(string correlationId, string predictionId)
        {
            _correlationId = correlationId;
            _predictionId = predictionId;
        }

        public Task<HttpResponseMessage> HandleRequest(
            HttpRequestMessage requestMessage,
            Func<HttpRequestMessage, Task<HttpResponseMessage>> requestSender)
        {
            if (!string.IsNullOrEmpty(_correlationId))
            {
                requestMessage.Headers.Add("X-UIPATH-CorrelationId", _correlationId);
            }

            if (!string.IsNullOrEmpty(_predictionId))
            {
                requestMessage.Headers.Add("X-UIPATH-PredictionId", _predictionId);
            }

            // It ends a handler chain and never delegates to another handler.
            return requestSender(requestMessage);
        }
    }
}
