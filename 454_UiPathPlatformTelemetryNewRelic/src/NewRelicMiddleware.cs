/*
 * Runs the rest of the ASP.NET Core pipeline and reports any exception it throws through the
 * injected ITelemetryProvider. After each request, whether it succeeded or failed, it copies
 * per-request context onto the current New Relic transaction as custom attributes. The context
 * comes from an optional factory given at construction. Without one, no attributes are added.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using NewRelic.Api.Agent;
using UiPath.Platform.Telemetry.Abstractions;

namespace UiPath.Platform.Telemetry.NewRelic
{
    public class NewRelicMiddleware
    {
        private readonly RequestDelegate next;
        private readonly Func<IServiceProvider, ITelemetryContext> contextProvider;

        public NewRelicMiddleware(RequestDelegate next)
        {
            this.next = next;
        }

        public NewRelicMiddleware(RequestDelegate next, Func<IServiceProvider, ITelemetryContext> contextProvider)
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
                // The exception is reported and then rethrown unchanged, so outer middleware and
                // the server still see the failure.
                telemetryProvider.TrackException(ex);
                throw;
            }
            finally
            {
                var currentTransaction = global::NewRelic.Api.Agent.NewRelic.GetAgent().CurrentTransaction;

                // The factory receives the IServiceProvider injected into InvokeAsync. Property
                // values and metric values both become custom attributes, with properties added
                // first.
                var context = contextProvider?.Invoke(serviceProvider);
                if (context?.Properties != null)
                {
                    foreach (var property in context.Properties)
                    {
                        currentTransaction.AddCustomAttribute(property.Key, property.Value);
                    }
                }

                if (context?.Metrics != null)
                {
                    foreach (var metric in context.Metrics)
                    {
                        currentTransaction.AddCustomAttribute(metric.Key, metric.Value);
                    }
                }
            }
        }
    }
}
