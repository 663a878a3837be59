/*
 * Wraps AutoRest-generated client calls so that non-success HTTP status codes become the
 * application's typed exceptions. Both overloads run the request, read the response body as text
 * and pass status and body to HandleResponse; an HttpOperationException thrown by the client takes
 * the same path using the response it carries. When throwOnRequestFailed is false nothing is
 * thrown: the generic overload returns the body if the client returned normally, or default if the
 * client threw.
 */
namespace UiPath.Orchestrator.Core.Helpers
{
    using System;
    using System.Net;
    using System.Threading.Tasks;
    using Microsoft.Rest;
    using NLog;
    using UiPath.Orchestrator.Core.Exceptions;
    using UiPath.Orchestrator.Resources.Enums;
    using UiPath.Core.Exceptions;

    public static class AutorestClientHelpers
    {
        private static readonly Logger Logger = LogManager.GetLogger("IdentityServerAutorestClient");

        public static async Task<T> InvokeMethodAsync<T>(
            Func<Task<HttpOperationResponse<T>>> request,
            bool throwOnRequestFailed = true)
        {
            try
            {
                var response = await request();
                var content = await response.Response.Content.ReadAsStringAsync();
                // A success, or any status when throwing is off, falls through to returning the
                // deserialized body.
                HandleResponse(response.Response.StatusCode, content, throwOnRequestFailed);
                return response.Body;
            }
            catch (HttpOperationException e)
            {
                HandleResponse(
                    e.Response.StatusCode,
                    e.Response.Content,
                    throwOnRequestFailed);
            }

            // Reached only after a caught HttpOperationException that HandleResponse did not turn
            // into a throw.
            return default;
        }

        public static async Task InvokeMethodAsync(
            Func<Task<HttpOperationResponse>> request,
            bool throwOnRequestFailed = true)
        {
            try
            {
                var response = await request();
                var content = await response.Response.Content.ReadAsStringAsync();
                HandleResponse(response.Response.StatusCode, content, throwOnRequestFailed);
            }
            catch (HttpOperationException e)
            {
                HandleResponse(
                    e.Response.StatusCode,
                    e.Response.Content,
                    throwOnRequestFailed);
            }
        }

        private static void HandleResponse(
            HttpStatusCode statusCode,
            string message,
            bool throwOnRequestFailed)
        {
            if (!throwOnRequestFailed)
            {
                return;
            }

            // Any status outside 200-299 is a failure: 400 maps to BadRequestException, 404 to
            // NotFoundException, and anything else, e.g. 409 or 500, to IdentityServerException.
            if ((int)statusCode < 200 || (int)statusCode > 299)
            {
                Exception exception = statusCode switch
                {
                    HttpStatusCode.BadRequest => new BadRequestException(
                        ErrorCode.InvalidDataRequest,
                        "InvalidRequest"),
                    HttpStatusCode.NotFound => new NotFoundException(
                        ErrorCode.NotFound,
                        "NotFound"),
                    _ => new IdentityServerException(
                        ErrorCode.Identity_DefaultError,
                        "Identity_DefaultError"),
                };

                // The raw response body goes to the log only; the thrown exception carries a fixed
                // resource key, not the server's text.
                Logger.Error(message);
                throw exception;
            }
        }
    }
}
