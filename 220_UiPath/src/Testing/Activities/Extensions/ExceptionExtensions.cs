/*
 * Tests whether an exception, or any exception in its inner-exception chain, is an HTTP operation
 * failure with a given status. Both public checks share a private walk that returns the first
 * HttpOperationException found, starting from the outermost exception. They then compare its
 * response status with 404 or 401.
 */
using System;
using System.Net;
using Microsoft.Rest;

namespace UiPath.Testing.Activities.Extensions
{
    public static class ExceptionExtensions
    {
        public static bool NotFound(this Exception exception)
        {
            HttpOperationException httpException;

            return
                IsHttpOperationException(exception, out httpException) &&
                httpException.Response.StatusCode == HttpStatusCode.NotFound;
        }

        public static bool Unauthorized(this Exception exception)
        {
            HttpOperationException httpException;

            return
                IsHttpOperationException(exception, out httpException) &&
                httpException.Response.StatusCode == HttpStatusCode.Unauthorized;
        }

        private static bool IsHttpOperationException(
            this Exception exception,
            out HttpOperationException httpException)
        {
            // Only the first match counts, so a deeper HttpOperationException with a different
            // status is never examined.
            do
            {
                httpException = exception as HttpOperationException;

                if (httpException != null)
                {
                    return true;
                }

                exception = exception.InnerException;
            } while (exception != null);

            return false;
        }
    }

}
