/*
 * Turns an exception from an API action into an ErrorDetails response, logging it first. Execute
 * logs, then chooses the response: the status from the most specific matching exception-handling
 * attribute, else per-key results for a BatchException, else the status and result that
 * UiApiExceptionHelper derives. The setting read at construction decides how cancellations on
 * aborted requests are logged.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Abp.Logging;
using UiPath.Orchestrator.Application.Helpers;
using UiPath.Orchestrator.Application.Interfaces.Filters;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Logging;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.Services.Authorization;
using UiPath.Orchestrator.Core.Settings;
using UiPath.Orchestrator.Core.UiPathSession;

namespace UiPath.Orchestrator.Application.Filters
{
    public class UiApiExceptionFilter : IUiApiExceptionFilter
    {
        private readonly RequestAbortedLogBehavior _requestAbortedLogBehavior;
        private readonly UiClaimsAbpSession _abpSession;

        public UiApiExceptionFilter(
            UiClaimsAbpSession abpSession,
            ISettingsProvider settingsProvider)
        {
            _abpSession = abpSession;

            // The log behavior is read once here, not for each exception.
            _requestAbortedLogBehavior = settingsProvider.RequestAbortedLogBehavior();
        }

        public ErrorDetails Execute(ExceptionFilterParams filterParams)
        {
            LogException(filterParams);
            var result = GetResponseMessageByException(filterParams);

            return result;
        }

        /// <summary>
        /// Only the exception and its direct InnerException are checked.
        /// </summary>
        private static bool IsCancellationException(Exception ex) => ex
               is TaskCanceledException
            || ex is OperationCanceledException
            || ex.InnerException is TaskCanceledException
            || ex.InnerException is OperationCanceledException;

        /// <param name="filterParams">The parameters.</param>
        /// <returns>A specific error response for the requested exception.</returns>
        private static ErrorDetails GetResponseForErrorHandlingAttribute(ExceptionFilterParams filterParams)
        {
            // baseType holds the most specific exception type matched so far; starting at
            // Exception lets any attribute whose type fits the thrown exception match first.
            HttpStatusCode? statusCode = null;
            var baseType = typeof(Exception);

            foreach (var attr in filterParams.ActionAttributes.EmptyIfNull())
            {
                var attrType = filterParams.Exception.GetType();
                var destType = attr.ExceptionType;

                // An attribute wins when its type fits the thrown exception and equals or derives
                // from the best match so far; with attributes for Exception (500) and
                // ArgumentException (400), an ArgumentNullException gets 400 in either order, and
                // of two attributes for the same type the later wins.
                if (destType.IsAssignableFrom(attrType) && baseType.IsAssignableFrom(destType))
                {
                    statusCode = attr.StatusCode;
                    baseType = destType;
                }
            }

            // Null sends the caller on to the batch and default mappings.
            if (statusCode == null)
            {
                return null;
            }

            // SingleErrorResult stays null on this path; only the code and message are set.
            var errorMessage = UiApiExceptionHelper.GetErrorMessage(filterParams.Exception);
            var errorCode = UiApiExceptionHelper.GetErrorCode(filterParams.Exception);

            var apiError = new ErrorDetails
            {
                StatusCode = statusCode.Value,
                ErrorCode = errorCode,
                ErrorMessage = errorMessage,
            };

            return apiError;
        }

        private ErrorDetails GetResponseMessageByException(ExceptionFilterParams filterParams)
        {
            var customResponse = GetResponseForErrorHandlingAttribute(filterParams);
            if (customResponse != null)
            {
                return customResponse;
            }

            if (filterParams.Exception is BatchException batchException)
            {
                // Reports 207 Multi-Status with one ErrorResult per failed key; the status code
                // the helper returns for each inner error is discarded.
                var apiError = new ErrorDetails { StatusCode = HttpStatusCode.MultiStatus };

                foreach (var (key, error) in batchException.Exceptions)
                {
                    // A repeated key overwrites the earlier result.
                    apiError.MultipleErrorResults[key] = UiApiExceptionHelper.GetExceptionDetails(error, _abpSession).result;
                }

                return apiError;
            }

            var (result, httpStatusCode) = UiApiExceptionHelper.GetExceptionDetails(filterParams.Exception, _abpSession);
            var singleApiError = new ErrorDetails
            {
                StatusCode = httpStatusCode,
                SingleErrorResult = result,
            };

            return singleApiError;
        }

        private void LogException(ExceptionFilterParams filterParams)
        {
            // Cancellation exceptions on HTTP request cancellation can be undesirable.
            // The consumer of our API often makes lots of queries. Whenever we exceed
            // our concurrent requests limit, a lot of cancellations are thrown.
            if (IsCancellationException(filterParams.Exception) && filterParams.IsAborted)
            {
                switch (_requestAbortedLogBehavior)
                {
                    // Info as normal, do nothing here
                    case RequestAbortedLogBehavior.Info:
                        break;
                    // Never
                    case RequestAbortedLogBehavior.Never:
                        return;
                    // Log the exception with info severity
                    case RequestAbortedLogBehavior.Debug:
                        filterParams.Logger.LogException(LogSeverity.Info, filterParams.Exception);
                        return;
                }
            }

            // With a UiPath logger and request context, logging goes through a wrapper that
            // carries the context; otherwise the plain logger is used.
            if (filterParams.Logger is IUiPathLogger uiPathLogger && filterParams.LogContextData != null)
            {
                var logger = new UiPathLogger(uiPathLogger, filterParams.LogContextData);
                logger.LogException(filterParams.Exception);
            }
            else
            {
                filterParams.Logger.LogException(filterParams.Exception);
            }
        }
    }
}
