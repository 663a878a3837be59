/*
 * Turns failed service responses into typed exceptions that carry the detection type and, where
 * known, a retry delay. One overload checks an HTTP response and the other a ComputerVision
 * analysis result. Both test rate limiting first, then a failed dependency, then a gateway
 * timeout, and only then fall back to a generic failure.
 */
using System.Net.Http;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Exceptions;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Extensions
{
    internal static class HttpResponseMessageExtensions
    {
        public static void EnsureSuccessStatusCode(this HttpResponseMessage response, DetectionType limitType)
        {
            // A null response is ignored here, unlike in the analysis overload, which throws.
            if (response == null)
            {
                return;
            }
            
            try
            {
                if (response.StatusCode.IsTooManyRequests())
                {
                    // Only a relative Retry-After is read; a date-form header or no header gives 0
                    // seconds. Example: Retry-After: 30 passes 30.
                    throw new RateLimitException(limitType, response.Headers?.RetryAfter?.Delta?.TotalSeconds ?? 0);
                }
                
                if (response.StatusCode.IsFailedDependency())
                {
                    throw new FailedDependencyException(limitType, response.Headers?.RetryAfter?.Delta?.TotalSeconds ?? 0);
                }
                
                if (response.StatusCode.IsGatewayTimeout())
                {
                    throw new GatewayTimeoutException(limitType);
                }
            }
            catch
            {
                // The typed exception means the caller never gets the response, so it is disposed
                // here before rethrowing.
                response.Dispose();
                throw;
            }

            // Every other status goes to the standard check, which throws HttpRequestException for
            // a non-success code.
            response.EnsureSuccessStatusCode();
        }

        public static void EnsureSuccessStatusCode(this ICvAnalysisResponse response)
        {
            if (response == null)
            {
                throw new System.Exception("Failed to perform ComputerVision analysis.");
            }

            // A result with no error counts as success.
            if (response.Error == null)
            {
                return;
            }

            if (response.Error.Value.IsTooManyRequests())
            {
                // A missing retry delay becomes 0.
                throw new RateLimitException(DetectionType.ComputerVision, response.RetryAfter.GetValueOrDefault());
            }
                
            if (response.Error.Value.IsFailedDependency())
            {
                throw new FailedDependencyException(DetectionType.ComputerVision, response.RetryAfter.GetValueOrDefault());
            }
                
            if (response.Error.Value.IsGatewayTimeout())
            {
                throw new GatewayTimeoutException(DetectionType.ComputerVision);
            }

            // Any other error becomes a generic exception whose message shows the error value
            // between bold tags.
            throw new System.Exception($"ComputerVision analysis failed with <b>{response.Error}</b> status code.");
        }
    }
}
