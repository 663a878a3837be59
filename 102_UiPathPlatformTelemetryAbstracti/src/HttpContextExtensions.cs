/*
 * Stores and reads an ITelemetryContext in HttpContext.Items, so a context set earlier in a
 * request can be fetched later in that request.
 */
using Microsoft.AspNetCore.Http;

namespace UiPath.Platform.Telemetry.Abstractions
{
    public static class HttpContextExtensions
    {
        /// <summary>
        /// Joins the interface's Guid attribute value with its name, giving one fixed key.
        /// </summary>
        private static readonly string TelemetryContextSessionKey = $"{typeof(ITelemetryContext).GUID}-{nameof(ITelemetryContext)}";

        public static void SetContext(this HttpContext httpContext, ITelemetryContext context)
        {
            httpContext.Items[TelemetryContextSessionKey] = context;
        }

        public static ITelemetryContext GetContext(this HttpContext httpContext)
        {
            if (httpContext.Items.TryGetValue(TelemetryContextSessionKey, out var context))
            {
                // If some other object sits under this key, the cast throws InvalidCastException.
                return (ITelemetryContext)context;
            }
            return null;
        }
    }
}
