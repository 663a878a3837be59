/*
 * Turns the outcome of an inspection call into a JSON Nancy response: on success Result and
 * Duration are filled, on an exception its text goes into Exception. With simpleResult only Result
 * is sent.
 */
using System;
using Nancy;
using UiPath.Studio.Plugin.AutomationGateway.Contracts;

namespace UiPath.Studio.Plugin.AutomationGateway.Utilities
{
    static class GatewayResponseUtilities
    {
        const string OKEmptyResult = "OK";

        /// <summary>
        /// Wraps a plain value with Duration left at 0 and Exception null.
        /// </summary>
        public static GatewayResponse<T> FromValue<T>(T value)
            => new() { Result = value };

        public static Response FromInspectionResult<T>(
            this IResponseFormatter formatter,
            Func<InspectionResult<T>> func,
            bool simpleResult = false)
        {
            var gatewayResult = new GatewayResponse<T>();

            try
            {
                var result = func.Invoke();
                gatewayResult.Result = result.Result;
                gatewayResult.Duration = result.Duration;
            }
            catch (Exception e)
            {
                gatewayResult.Exception = e.ToString();
            }

            // With simpleResult a failure sends only the default Result, such as null for a
            // string, and the exception text is dropped.
            var response = simpleResult ? (object)gatewayResult.Result : gatewayResult;
            return formatter.AsJson(response);
        }

        public static Response FromInspectionResult(
            this IResponseFormatter formatter,
            Func<InspectionResult> func,
            bool simpleResult = false)
        {
            var gatewayResult = new GatewayResponse<string>();

            try
            {
                var result = func.Invoke();
                // The non-generic result carries no value, so the fixed OK string marks success.
                gatewayResult.Result = OKEmptyResult;
                gatewayResult.Duration = result.Duration;
            }
            catch (Exception e)
            {
                gatewayResult.Exception = e.ToString();
            }

            var response = simpleResult ? (object)gatewayResult.Result : gatewayResult;
            return formatter.AsJson(response);
        }
    }

    /// <summary>
    /// Shape of the JSON body; Exception stays null on success and Result stays default on failure.
    /// </summary>
    sealed class GatewayResponse<T>
    {
        public long Duration { get; set; }
        public T Result { get; set; }
        public string Exception { get; set; }
    }
}
