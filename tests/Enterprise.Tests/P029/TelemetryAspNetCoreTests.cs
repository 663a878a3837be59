using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging.Abstractions;
using UiPath.Platform.Telemetry.Abstractions;
using UiPath.Platform.Telemetry.AspNetCore;
using Xunit;

namespace Enterprise.Tests.P029
{
    public class TelemetryAspNetCoreTests
    {
        /// <summary>
        /// A web host as a service joins them: routing, the routing-context middleware, and the telemetry
        /// initializer registered for Application Insights; the endpoint stamps an event and answers its
        /// properties.
        /// </summary>
        private static async Task<Dictionary<string, string>> Send(string path, params (string Name, string Value)[] headers)
        {
            using var host = await new HostBuilder().ConfigureWebHost(web => web.UseTestServer()
                .ConfigureServices(services =>
                {
                    services.AddRouting();
                    services.AddHttpContextAccessor();
                    services.Configure<TelemetrySettings>(s =>
                    {
                        s.ApplicationName = "audit";
                        s.StaticProperties = new Dictionary<string, string> { ["Service"] = "audit", ["TenantId"] = "static" };
                    });
                    services.AddSingleton<ITelemetryInitializer, AppInsightsTelemetryInitializer>();
                })
                .Configure(app =>
                {
                    app.UseRouting();
                    app.UseMiddleware<RoutingContextMiddleware>();
                    app.UseEndpoints(endpoints =>
                    {
                        RequestDelegate stamp = context =>
                        {
                            context.GetContext().Metrics["Items"] = 3;
                            var trace = new EventTelemetry("done");
                            context.RequestServices.GetRequiredService<ITelemetryInitializer>().Initialize(trace);
                            var result = new Dictionary<string, string>(trace.Properties) { ["RoleName"] = trace.Context.Cloud.RoleName, ["Items"] = trace.Metrics.TryGetValue("Items", out var items) ? items.ToString() : null };
                            return context.Response.WriteAsJsonAsync(result);
                        };
                        endpoints.MapGet("/organizations/{organizationId}/tenants/{tenantId}", stamp);
                        endpoints.MapGet("/org/{organizationGuid}", stamp);
                        endpoints.MapGet("/plain", stamp);
                    });
                })).StartAsync();

            var request = new HttpRequestMessage(HttpMethod.Get, path);
            foreach (var (name, value) in headers)
            {
                request.Headers.Add(name, value);
            }
            var response = await host.GetTestClient().SendAsync(request);
            response.EnsureSuccessStatusCode();
            return JsonSerializer.Deserialize<Dictionary<string, string>>(await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task Route_ids_win_over_the_internal_headers_and_request_values_over_static_ones()
        {
            var properties = await Send("/organizations/org-route/tenants/tenant-route",
                ("X-UiPath-Internal-AccountId", "org-header"), ("X-UiPath-Internal-TenantId", "tenant-header"));

            Assert.Equal("org-route", properties["OrganizationId"]);
            Assert.Equal("tenant-route", properties["TenantId"]);
            Assert.Equal("localhost", properties["Url"]);
            Assert.Equal("audit", properties["Service"]);
            Assert.Equal("audit", properties["RoleName"]);
            Assert.Equal("3", properties["Items"]);
        }

        [Fact]
        public async Task The_organization_guid_route_value_comes_before_the_header_and_the_tenant_header_is_used_without_a_route_value()
        {
            var properties = await Send("/org/guid-route", ("X-UiPath-Internal-AccountId", "org-header"), ("X-UiPath-Internal-TenantId", "tenant-header"));
            Assert.Equal("guid-route", properties["OrganizationId"]);
            Assert.Equal("tenant-header", properties["TenantId"]);

            var plain = await Send("/plain");
            Assert.False(plain.ContainsKey("OrganizationId"));
            Assert.Equal("static", plain["TenantId"]);
        }

        [Fact]
        public async Task A_failure_to_build_the_context_is_logged_and_the_request_goes_on()
        {
            var context = new DefaultHttpContext();
            // Something else stored under the telemetry context's key: reading it back fails.
            context.Items[$"{typeof(ITelemetryContext).GUID}-{nameof(ITelemetryContext)}"] = "not a context";
            var called = false;

            await new RoutingContextMiddleware(_ => { called = true; return Task.CompletedTask; }, NullLogger<RoutingContextMiddleware>.Instance).InvokeAsync(context);

            Assert.True(called);
        }

        [Fact]
        public void Outside_a_request_only_the_settings_are_stamped()
        {
            var settings = Microsoft.Extensions.Options.Options.Create(new TelemetrySettings { StaticProperties = new Dictionary<string, string> { ["Service"] = "audit" } });
            var trace = new TraceTelemetry("background");
            trace.Context.Cloud.RoleName = "kept";

            new AppInsightsTelemetryInitializer(settings, new HttpContextAccessor()).Initialize(trace);

            Assert.Equal("kept", trace.Context.Cloud.RoleName);
            Assert.Equal("audit", Assert.Single(trace.Properties).Value);
        }

        [Fact]
        public void Scale_unit_dimensions_go_on_traces_exceptions_requests_and_dependencies_only_when_configured()
        {
            var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                ["ScaleUnitIndex"] = "2", ["Region"] = "westeurope", ["ScaleUnitId"] = "", ["Canary"] = "true"
            }).Build();
            var initializer = new ScaleUnitTelemetryInitializer(configuration);
            var request = new RequestTelemetry();
            var telemetryEvent = new EventTelemetry("e");

            initializer.Initialize(request);
            initializer.Initialize(telemetryEvent);

            Assert.Equal(new[] { "Canary=true", "Region=westeurope", "ScaleUnitIndex=2" }, request.Properties.Select(p => $"{p.Key}={p.Value}").OrderBy(p => p));
            Assert.Empty(telemetryEvent.Properties);
        }
    }
}
