using System;
using System.Threading.Tasks;
using Enterprise.Tests.P091;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Authentication;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;
using Xunit;

namespace Enterprise.Tests.P279;

public class TrackerConnection : IConnectionEntity
{
    public Guid Id { get; set; }
    public Guid TenantId { get; set; }
    public Guid TmProjectId { get; set; }
    public string Token { get; set; }
    public string Url { get; set; }
}

public class TrackerConnectionDto
{
    public Guid Id { get; set; }
    public string Token { get; set; }
    public string Url { get; set; }
}

public class CreateTrackerConnection : BaseProjectAwareCommand
{
    public string Url { get; set; }
}

public class TrackerDbContext(IContextPropertiesProvider properties, DbContextOptions options)
    : DbContextBase(properties, options), IConnectorDbContext<TrackerConnection>
{
    public DbSet<TrackerConnection> Connections { get; set; }
}

public class TrackerConnectionService(IDbContextProvider<TrackerDbContext> context, IServiceUtilities<TrackerConnectionService> serviceUtilities)
    : BaseConnectionService<TrackerDbContext, TrackerConnectionDto, TrackerConnection, CreateTrackerConnection>(context, serviceUtilities);

public class ConnectionServiceTests
{
    /// <summary>
    /// A connection made in a tenant's request gets a token and that tenant; the token then
    /// authenticates connector calls as the tenant, and a deleted connection is no longer found.
    /// </summary>
    [Fact]
    public async Task Connection_gets_a_token_that_authenticates_as_its_tenant_until_it_is_deleted()
    {
        using var connection = new SqliteConnection("DataSource=:memory:");
        connection.Open();
        var services = TmhTestServices.Create(mc =>
        {
            mc.CreateMap<CreateTrackerConnection, TrackerConnection>();
            mc.CreateMap<TrackerConnection, TrackerConnectionDto>();
        });
        services.AddScoped(s => new TrackerDbContext(s.GetRequiredService<IContextPropertiesProvider>(), new DbContextOptionsBuilder().UseSqlite(connection).Options));
        services.AddScoped<TrackerConnectionService>();
        services.AddAuthentication().AddScheme<ConnectorApiTokenAuthenticationSchemeOptions, ConnectorApiTokenAuthenticationHandler<TrackerConnectionService>>("tracker", _ => { });
        var provider = services.BuildServiceProvider();
        var accessor = provider.GetRequiredService<IOperationContextAccessor>();
        var tenant = Guid.NewGuid();
        using var scope = provider.CreateScope();
        scope.ServiceProvider.GetRequiredService<TrackerDbContext>().Database.EnsureCreated();
        var service = scope.ServiceProvider.GetRequiredService<TrackerConnectionService>();

        TrackerConnectionDto created;
        using (accessor.SetScoped(c => c.WithTenant(tenant, "acme")))
        {
            created = await service.CreateAsync(new CreateTrackerConnection { TmProjectId = Guid.NewGuid(), Url = "https://tracker.test" });
            Assert.Equal("https://tracker.test", (await service.GetByIdAsync(created.Id)).Url);
        }

        var http = new DefaultHttpContext { RequestServices = scope.ServiceProvider };
        http.Request.RouteValues[ConnectorConstants.TOKEN] = created.Token;
        var authentication = await http.AuthenticateAsync("tracker");

        Assert.True(Guid.TryParse(created.Token, out _));
        Assert.Equal(tenant.ToString(), authentication.Principal.FindFirst("tm.tid").Value);

        using (accessor.SetScoped(c => c.WithTenant(tenant, "acme")))
        {
            await service.DeleteAsync(created.Id);
            await Assert.ThrowsAsync<CustomNotFoundException>(() => service.GetByIdAsync(created.Id));
        }
    }
}
