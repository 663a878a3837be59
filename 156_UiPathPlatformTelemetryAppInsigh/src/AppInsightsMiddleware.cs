/*
 * ASP.NET Core middleware that runs the rest of the pipeline, reports any exception it throws to
 * the telemetry provider, and rethrows it. Afterwards it may attach a telemetry context to the
 * HttpContext. The context comes from an optional factory given at construction, which is called
 * with the request's service provider; the web telemetry initializer reads it back through
 * GetContext.
 */
using System;
using System.Threading.Tasks;
using Microsoft.ApplicationInsights.AspNetCore.Extensions;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights.Extensibility.Implementation.Tracing;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using UiPath.Platform.Telemetry.Abstractions;

namespace UiPath.Platform.Telemetry.AppInsights
{
    public class AppInsightsMiddleware
    {
        private readonly RequestDelegate next;
        private readonly Func<IServiceProvider, ITelemetryContext> contextProvider;

        public AppInsightsMiddleware(RequestDelegate next)
        {
            this.next = next;
        }

        public AppInsightsMiddleware(RequestDelegate next, Func<IServiceProvider, ITelemetryContext> contextProvider)
        {
            this.next = next;
            this.contextProvider = contextProvider;
        }

        public async Task InvokeAsync(HttpContext httpContext, ITelemetryProvider telemetryProvider, IServiceProvider serviceProvider)
        {
            try
            {
                await next(httpContext);
            }
            catch (Exception ex)
            {
                telemetryProvider.TrackException(ex);
                // throw; keeps the original stack trace, so outer handlers still see the same
                // failure.
                throw;
            }
            finally
            {
                // Because this runs in finally, the context is set after both success and failure.
                // With the single-argument constructor contextProvider is null and nothing is set.
                var context = this.contextProvider?.Invoke(serviceProvider);
                if (context != null)
                {
                    httpContext.SetContext(context);
                }
            }
        }
    }
}
