using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using UiPath.IdentityServer.Common;
using UiPath.IdentityServer.Web.Application.Errors;

namespace UiPath.IdentityServer.Web.Middleware
{
    /// <summary>
    /// A middleware that manages any unhandled exceptions from the endpoints.
    /// It ignores OperationCanceledExceptions thrown for a request that has been aborted by the client connection.
    /// Per design decision, we prefer not to modify requests thrown by endpoints.
    /// </summary>
    public class ExceptionHandlingMiddleware
    {
        private readonly RequestDelegate _next;
        private readonly ILogger _logger;
        
        /// <summary>
        /// Lookup is by exact runtime type, so subclasses not listed here (for example
        /// ArgumentOutOfRangeException) fall through to 500 rather than inheriting their base
        /// type's code.
        /// </summary>
        private static IDictionary<Type, HttpStatusCode> ExceptionTypeToHttpCodeMap = new Dictionary<Type, HttpStatusCode>()
        {
            { typeof(ArgumentException), HttpStatusCode.BadRequest },
            { typeof(ArgumentNullException), HttpStatusCode.BadRequest },
            { typeof(Exception), HttpStatusCode.InternalServerError },
            { typeof(InvalidOperationException), HttpStatusCode.InternalServerError },
            { typeof(ConflictException), HttpStatusCode.Conflict }
        };

        public ExceptionHandlingMiddleware(RequestDelegate next, ILogger<ExceptionHandlingMiddleware> logger)
        {
            _logger = logger;
            _next = next;
        }

        public async Task InvokeAsync(HttpContext httpContext)
        {
            try
            {
                await _next(httpContext);
            }
            // After a request has been aborted from a client, if the API still tries to respond, the middleware throws and OperationCanceledException.
            // This information serves no practical purpose in the backend logs.
            // Since errors raised as exceptions due to client aborted request will probably not have any practical impact for us since the client
            // will not get the response (because they already aborted the request), we opted for an Info log in this scenario.
            catch (OperationCanceledException ex) when (httpContext.RequestAborted.IsCancellationRequested)
            {
                // The response is left untouched here, and nothing is written because the client
                // has already gone.
                _logger.LogInformation(ex, "The operation was canceled. Url {url}", httpContext.Request?.Path);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "An error has occurred.");
                // Writes the error body after logging; if the response has already started,
                // setting the status code here will itself throw.
                await HandleExceptionAsync(httpContext, e);
            }
        }

        private Task HandleExceptionAsync(HttpContext context, Exception exception)
        {
            var code = GetHttpStatusCode(exception);
            // The exception message is returned to the caller as the body for client errors;
            // server errors get a generic message.
            var result = new ApiError(code, code == HttpStatusCode.InternalServerError ? "An error has occurred." : exception.Message);
            context.Response.ContentType = "application/json";
            context.Response.StatusCode = (int)code;
            return context.Response.WriteAsync(result.ToString());
        }

        private HttpStatusCode GetHttpStatusCode(Exception exception)
        {
            if (ExceptionTypeToHttpCodeMap.TryGetValue(exception.GetType(), out HttpStatusCode statusCode))
            {
                return statusCode;
            }

            return HttpStatusCode.InternalServerError;
        }

    }
}
