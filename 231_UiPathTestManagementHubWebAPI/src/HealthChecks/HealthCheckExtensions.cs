/*
 * Registers three health checks with tags and maps four probe endpoints, each running only the
 * checks that carry its tag. Only the diagnostics endpoint writes a detailed JSON report through
 * WriteResponse; the others use the framework's default writer. AddCustomHealthChecks belongs to
 * service registration, and UseCustomHealthChecks must come after routing is set up, because
 * UseEndpoints depends on it.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Diagnostics.HealthChecks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Diagnostics.HealthChecks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UiPath.TestManagementHub.WebAPI.HealthChecks;

public static class HealthCheckExtensions
{
    private const string RequiredForReadyTag = "RequiredForReady";
    /// <summary>
    /// No check registered in AddCustomHealthChecks carries this tag, so the live endpoint
    /// evaluates none of them and does not depend on the database or the identity server.
    /// </summary>
    private const string RequiredForLiveTag = "RequiredForLive";
    private const string RequiredForDiagnostics = "RequiredForDiagnostics";
    private const string RequiredForStartupTag = "RequiredForStartupTag";

    public static void AddCustomHealthChecks(this IServiceCollection services)
    {
        // The database check sets no failureStatus, so the framework default of Unhealthy applies
        // if it throws; Identity and Diagnostics set Unhealthy explicitly.
        services
            .AddHealthChecks()
            .AddCheck<TestManagerDatabaseHealthCheck>("TestManagerDatabaseHealthCheck",
                tags: new[] { RequiredForReadyTag, RequiredForDiagnostics, RequiredForStartupTag })
            .AddCheck<IdentityHealthCheck>(name: "Identity", failureStatus: HealthStatus.Unhealthy,
                tags: new[] { RequiredForStartupTag, RequiredForDiagnostics })
            .AddCheck<DiagnosticsHealthCheck>(name: "Diagnostics", failureStatus: HealthStatus.Unhealthy,
                tags: new[] { RequiredForDiagnostics });
    }

    public static void UseCustomHealthChecks(this IApplicationBuilder app)
    {
        app.UseEndpoints(endpoints =>
        {
            // Ready and Start probes are used to determine if the application is ready to accept requests
            endpoints.MapHealthChecks("/api/health/ready", new HealthCheckOptions
            {
                Predicate = (healthCheck) => healthCheck.Tags.Contains(RequiredForReadyTag)
            });

            // Liveness probe indicates if application is still running or need to be restarted
            // Should not focus on external services for it
            endpoints.MapHealthChecks("/api/health/live", new HealthCheckOptions
            {
                Predicate = (healthCheck) => healthCheck.Tags.Contains(RequiredForLiveTag)
            });

            // The database and identity checks also carry RequiredForDiagnostics, so this one call
            // runs and reports all three checks.
            endpoints.MapHealthChecks("/api/health/diagnostics", new HealthCheckOptions
            {
                Predicate = (healthCheck) => healthCheck.Tags.Contains(RequiredForDiagnostics),
                ResponseWriter = WriteResponse
            });

            // Startup probes indicates if application is started and is ready to serve other checks
            endpoints.MapHealthChecks("/api/health/startup", new HealthCheckOptions
            {
                Predicate = (healthCheck) => healthCheck.Tags.Contains(RequiredForStartupTag)
            });
        });
    }

    /// <summary>
    /// Produces {"status", "results": {checkName: {status, description, duration, data}}}, where
    /// the top-level status is the worst entry status; for the Diagnostics entry, data holds the
    /// counter strings.
    /// </summary>
    private static Task WriteResponse(HttpContext context, HealthReport result)
    {
        context.Response.ContentType = "application/json";
        JObject json = new(
            new JProperty("status", result.Status.ToString()),
            new JProperty("results", new JObject(result.Entries.Select(pair =>
                new JProperty(pair.Key, new JObject(
                    new JProperty("status", pair.Value.Status.ToString()),
                    new JProperty("description", pair.Value.Description),
                    new JProperty("duration", pair.Value.Duration),
                    new JProperty("data", new JObject(pair.Value.Data.Select(p =>
                        new JProperty(p.Key, p.Value))))))))));
        return context.Response.WriteAsync(
            json.ToString(Formatting.Indented));
    }

}
