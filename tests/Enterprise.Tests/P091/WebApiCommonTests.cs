using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.Platform.Telemetry.Abstractions;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Maintenance;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Filters;
using UiPath.TestManagementHub.WebApiCommon.Middleware;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;
using Xunit;

namespace Enterprise.Tests.P091;

public class WebApiCommonTests
{
    private sealed class Telemetry : ITmhTelemetry, ITelemetryContext
    {
        public IDictionary<string, string> Properties { get; } = new Dictionary<string, string>();
        public IDictionary<string, double> Metrics { get; } = new Dictionary<string, double>();
        public ITelemetryContext CurrentContext => this;
        public void TrackEvent(string eventName) { }
        public void TrackException(Exception exception) { }
        public void TrackMetric(string name, double value) { }
        public void TrackOperation(OperationOptions operationOptions, Action operation) => operation();
        public Task TrackOperationAsync(OperationOptions operationOptions, Func<Task> operation) => operation();
        public Task<TResult> TrackOperationAsync<TResult>(OperationOptions operationOptions, Func<Task<TResult>> operation) => operation();
    }

    [Fact]
    public async Task Forwarded_headers_set_path_base_and_the_gateway_tenant_on_the_operation_context()
    {
        var telemetry = new Telemetry();
        var services = new ServiceCollection();
        services.AddLogging();
        services.AddSingleton<IOperationContextAccessor, OperationContextAccessor>();
        services.AddSingleton<ITmhTelemetry>(telemetry);
        services.AddSingleton(Options.Create(new BasicConfiguration()));
        services.AddSingleton(Options.Create(new PlatformConfiguration { IntegrationEnabled = true, DefaultAccountKey = Guid.NewGuid() }));
        var provider = services.BuildServiceProvider();
        var accessor = provider.GetRequiredService<IOperationContextAccessor>();
        var operation = accessor.OperationContext;

        var app = new ApplicationBuilder(provider);
        app.UseUiForwardedHeaders(o => o.ForwardedHeaders = UiForwardedHeaders.XForwardedPathBase);
        string seenPath = null, seenBase = null;
        app.Run(c => { seenPath = c.Request.Path; seenBase = c.Request.PathBase; return Task.CompletedTask; });

        var accountId = Guid.NewGuid();
        var tenantId = Guid.NewGuid();
        var context = new DefaultHttpContext { RequestServices = provider };
        context.Connection.RemoteIpAddress = IPAddress.Loopback;
        context.Request.Path = "/tmh/api/projects";
        context.Request.Headers["X-Forwarded-PathBase"] = "/tmh/";
        context.Request.Headers[RequestHeaders.AccountId] = accountId.ToString();
        context.Request.Headers[RequestHeaders.TenantId] = tenantId.ToString();
        context.Request.Headers[RequestHeaders.TenantName] = "DefaultTenant";
        await app.Build()(context);

        Assert.Equal(("/api/projects", "/tmh"), (seenPath, seenBase));
        Assert.Equal(accountId, operation.AccountKey);
        Assert.Null(operation.AccountName);
        Assert.Equal((tenantId, "DefaultTenant"), (operation.TenantKey, operation.TenantName));
        Assert.Equal(tenantId.ToString(), telemetry.Properties["CloudTenantId"]);
    }

    private sealed class StateCache : IMaintenanceStateCache
    {
        public MaintenanceModeState State = MaintenanceModeState.None;
        public bool IsApplicationInMaintenance() => State.IsAppLevelMaintenanceEnabled;
        public MaintenanceModeState GetMaintenanceState() => State;
        public Task RefreshAsync() => Task.CompletedTask;
        public Task StartAsync(System.Threading.CancellationToken cancellationToken) => Task.CompletedTask;
        public Task StopAsync(System.Threading.CancellationToken cancellationToken) => Task.CompletedTask;
    }

    [MaintenanceExempt(HttpVerbs = "GET")]
    private sealed class ExemptController
    {
        public void Read() { }
    }

    private static async Task<(bool Ran, ActionExecutingContext Context)> RunFilterAsync(MaintenanceFilter filter, string method, string actionName)
    {
        var http = new DefaultHttpContext();
        http.Request.Method = method;
        var descriptor = new ControllerActionDescriptor
        {
            ControllerTypeInfo = typeof(ExemptController).GetTypeInfo(),
            MethodInfo = typeof(ExemptController).GetMethod(actionName),
        };
        var context = new ActionExecutingContext(new ActionContext(http, new RouteData(), descriptor), new List<IFilterMetadata>(), new Dictionary<string, object>(), null);
        var ran = false;
        await filter.OnActionExecutionAsync(context, () => { ran = true; return Task.FromResult<ActionExecutedContext>(null); });
        return (ran, context);
    }

    [Fact]
    public async Task Maintenance_of_the_tenant_redirects_unless_the_verb_is_exempt()
    {
        var tenantId = Guid.NewGuid();
        var cache = new StateCache();
        var accessor = new OperationContextAccessor();
        accessor.OperationContext.WithTenant(tenantId, "t");
        var filter = new MaintenanceFilter(cache, accessor);

        Assert.True((await RunFilterAsync(filter, "post", nameof(ExemptController.Read))).Ran);

        cache.State = new MaintenanceModeState(false, new[] { tenantId });
        Assert.True((await RunFilterAsync(filter, "get", nameof(ExemptController.Read))).Ran);
        var (ran, context) = await RunFilterAsync(filter, "post", nameof(ExemptController.Read));

        Assert.False(ran);
        Assert.Equal("MaintenanceMode", ((RedirectToRouteResult)context.Result).RouteValues["controller"]);
        Assert.Equal("MaintenanceMode", context.HttpContext.Response.Headers[MaintenanceFilter.XUiPathMaintenanceHeader]);
    }
}
