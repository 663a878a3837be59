using System;
using System.Net.Http;
using Microsoft.Rest;
using Newtonsoft.Json;

namespace UiPath.DocumentUnderstanding.Persistence.Extensions
{
    internal static class ExceptionExtensions
    {
        /// <summary>
        /// The message prefers the server's inner error, then its error message, then the HTTP
        /// exception's own text; the full exception text is kept as the inner exception.
        /// </summary>
        public static OrchestratorException ToOrchestratorException(this HttpOperationException httpOperationException)
        {
            // keep the innerexception as the raw http message
            // status code would come from response itself

            HttpResponseContent responseContent;
            try
            {
                responseContent =
                    JsonConvert.DeserializeObject<HttpResponseContent>(httpOperationException.Response.Content) ??
                    HttpResponseContent.Default;
            }
            catch (Exception ex) when (ex is JsonException || ex is ArgumentNullException)
            {
                responseContent = HttpResponseContent.Default;
            }
            // A null or unreadable body falls back to the default content, so these reads never
            // see a null root.
            var orchestratorError = responseContent.Error?.InnerError?.Message;
            var errorMessage = responseContent.ErrorMessage;
            var rawMessage = httpOperationException.Message;

            return new OrchestratorException(
                orchestratorError ?? errorMessage ?? rawMessage,
                new Exception(httpOperationException.ToString()),
                httpOperationException.Response.StatusCode);
        }

        /// <summary>
        /// No status code is available here because no response was received.
        /// </summary>
        public static OrchestratorException ToOrchestratorException(this HttpRequestException httpRequestException)
        {
            return new OrchestratorException(
                httpRequestException.InnerException?.Message ?? httpRequestException.Message,
                new Exception(httpRequestException.ToString()));
        }
    }
}
