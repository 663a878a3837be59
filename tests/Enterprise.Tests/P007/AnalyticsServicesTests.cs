using System;
using System.Collections.Generic;
using System.Globalization;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Abp.Runtime.Session;
using Microsoft.IdentityModel.Tokens;
using UiPath.Orchestrator.Analytics.Core.Enums;
using UiPath.Orchestrator.Analytics.Core.Exceptions;
using UiPath.Orchestrator.Analytics.Core.Interfaces;
using UiPath.Orchestrator.Analytics.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Analytics.Core.Model;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense.Common;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense.Responses;
using UiPath.Orchestrator.Analytics.Core.Services;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.Jobs;
using Xunit;

namespace Enterprise.Tests.P007;

public class AnalyticsServicesTests
{
    private static AnalyticsTestHost SignInHost(Action<AnalyticsTestHost> arrange = null) => new AnalyticsTestHost(host =>
    {
        host.Users.Add(new UiUser { Id = 5, TenantId = 1, EmailAddress = "ana@acme.test" });
        host.Settings["Insights.Portal.AdminUser"] = "Admin@Acme.test";
        host.Server.GroupIds["Acme-Editor"] = "g-edit";
        host.Server.GroupIds["Acme-Consumer"] = "g-view";
        arrange?.Invoke(host);
    });

    /// <summary>
    /// The user's token, asked for in its session of tenant 1 as its request would.
    /// </summary>
    private static async Task<string> TokenAsync(AnalyticsTestHost host, long? userId)
    {
        using (host.Resolve<IAbpSession>().Use(1, userId))
        {
            return await host.Resolve<ISiSenseManager>().GetJwtTokenAsync(userId);
        }
    }

    [Fact]
    public async Task SignIn_MovesAnExistingEditorToItsGroupAndSignsTheToken()
    {
        using var host = SignInHost(h =>
        {
            h.Server.UserIds["ana@acme.test"] = "u5";
            h.Server.UserGroups["u5"] = new[] { "g-view", "g-old" };
        });
        await host.GrantAsync(5, "Analytics.Edit");
        var manager = host.Resolve<ISiSenseManager>();
        var culture = CultureInfo.CurrentUICulture;
        CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
        string token;
        try
        {
            token = await TokenAsync(host, 5);
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
        }

        Assert.Equal(new[] { "leave g-view u5", "leave g-old u5", "edit u5 ana@acme.test True de-DE", "join g-edit u5" }, host.Server.Calls);
        new JwtSecurityTokenHandler().ValidateToken(token, new TokenValidationParameters
        {
            IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(host.Server.SharedSecret)),
            ValidateIssuer = false,
            ValidateAudience = false,
            ValidateLifetime = false,
        }, out var validated);
        Assert.Equal("ana@acme.test", ((JwtSecurityToken)validated).Subject);
        Assert.Equal(new Uri(host.Server.Address + "jwt?jwt=abc&return_to=/home"), await manager.JwtAuthenticationReplyUri("abc", "/home"));
    }

    [Fact]
    public async Task SignIn_CreatesANewViewerWithItsLanguagesSupportedCulture()
    {
        using var host = SignInHost();
        await host.GrantAsync(5, "Analytics.View");
        var culture = CultureInfo.CurrentUICulture;
        CultureInfo.CurrentUICulture = new CultureInfo("fr");
        try
        {
            await TokenAsync(host, 5);
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
        }

        Assert.Equal(new[] { "create ana@acme.test False fr-FR", "join g-view u-new" }, host.Server.Calls);
    }

    [Fact]
    public async Task SignIn_RefusesWithTheReason()
    {
        async Task<ErrorCode> Refusal(long? userId, Action<AnalyticsTestHost> arrange)
        {
            using var host = SignInHost(arrange);
            await host.GrantAsync(5, "Analytics.View");
            return (await Assert.ThrowsAsync<AnalyticsException>(() => TokenAsync(host, userId))).ErrorCode;
        }

        Assert.Equal(ErrorCode.UserNotFound, await Refusal(null, h => { }));
        Assert.Equal(ErrorCode.UserNotFound, await Refusal(6, h => { }));
        Assert.Equal(ErrorCode.UserIsHostUser, await Refusal(5, h => h.Users[0].TenantId = null));
        Assert.Equal(ErrorCode.UserHasNoEmail, await Refusal(5, h => h.Users[0].EmailAddress = ""));
        Assert.Equal(ErrorCode.AdminEmailProhibited, await Refusal(5, h => h.Users[0].EmailAddress = "admin@acme.TEST"));
        Assert.Equal(ErrorCode.TenantNotProvisioned, await Refusal(5, h => h.Server.GroupIds.Clear()));

        using var host = SignInHost(h => h.Server.UserIds["ana@acme.test"] = "u5");
        var refusal = await Assert.ThrowsAsync<AnalyticsException>(() => TokenAsync(host, 5));
        Assert.Equal(ErrorCode.NotAuthorized, refusal.ErrorCode);
        Assert.Equal(new[] { "delete u5" }, host.Server.Calls);
    }

    [Fact]
    public async Task ReportingServerClient_SignsInAgainWhenItsTokenIsRefused_AndAFailedSignInThrows()
    {
        using var host = SignInHost(h => h.Server.AddCube("c1", "Acme-Cube", "S1"));
        var client = host.Resolve<ISiSenseClient>();

        Assert.Equal("c1", Assert.Single(await client.GetElasticubesAsync()).Oid);
        host.Server.Token = "t-renewed";
        Assert.Equal("Acme-Cube", (await client.GetElasticubeByOidAsync("c1")).Title);
        Assert.Equal(2, host.Server.SignIns);

        host.Server.Token = "t-other";
        host.Settings["Insights.Portal.AdminPassword"] = "wrong";
        var refusal = await Assert.ThrowsAsync<System.Net.Http.HttpRequestException>(client.GetElasticubesAsync);
        Assert.Equal(System.Net.HttpStatusCode.Unauthorized, refusal.StatusCode);
    }

    [Fact]
    public async Task AddTable_SkipsATableWhoseSchemaHasAnUnnamedColumn()
    {
        using var host = SignInHost(h => h.Server.AddCube("c1", "Acme-Cube", "S1"));
        var manager = host.Resolve<ISiSenseManager>();
        var connection = new DatasetConnection(new DatasetConnectionParameters { Server = "|Uuid=1" });
        host.Server.SchemaColumns.Add("");

        await manager.AddTableToElasticubeAsync("c1", "Queue-Orders-0", connection, new DatasetTableConfigOptions { ImportQuery = "SELECT 1" });

        Assert.Empty(host.Server.AddedDatasets);
        Assert.Equal("|Uuid=1", Assert.Single(host.Server.SchemaRequests).Server);
    }

    [Fact]
    public async Task WaitForBuildFreeSpace_CountsTheServersRunningBuilds()
    {
        using var host = SignInHost();
        host.Server.DataSources["S1"] = new[]
        {
            new GetDataSourceResponse { Title = "a", Status = 514 },
            new GetDataSourceResponse { Title = "b", Status = 514 },
            new GetDataSourceResponse { Title = "c", Status = 2 },
        };
        var manager = host.Resolve<ISiSenseManager>();

        Assert.True(await manager.WaitForBuildFreeSpace("S1", 3, 1, TimeSpan.Zero));
        Assert.False(await manager.WaitForBuildFreeSpace("S1", 2, 2, TimeSpan.Zero));
        Assert.False(await manager.WaitForBuildToComplete("S1", "a", 2, TimeSpan.Zero));
        Assert.True(await manager.WaitForBuildToComplete("S1", "c", 1, TimeSpan.Zero));
    }

    [Fact]
    public async Task CustomTables_SumsTheTenantsTablesAndReadsTheThreshold()
    {
        using var host = new AnalyticsTestHost(h =>
        {
            h.PerProcessTables.Add(new UiPerProcessTablesView { ProcessName = "Invoice" });
            h.ProcessGroups.Add(new UiProcessGroupView { GroupName = "Billing" });
            h.PerQueueTables.Add(new UiPerQueueTablesView { QueueName = "Orders" });
            h.PerQueueTables.Add(new UiPerQueueTablesView { QueueName = "Returns" });
            h.AnalyticsSettings["Insights.SisenseCustomTable.Threshold"] = "120";
        });
        var service = host.Resolve<ISisenseCustomTableService>();

        Assert.Equal(4, await service.GetCustomTableCountAsync(1));
        Assert.Equal(120, await service.GetCustomTableThresholdAsync(1));

        host.Insights("UPDATE [Settings] SET [Value] = 'many'");
        var refusal = await Assert.ThrowsAsync<BadRequestException>(() => service.GetCustomTableThresholdAsync(1));
        Assert.Equal(UiPath.Orchestrator.Resources.Enums.ErrorCode.OperationFailed, refusal.Code);
        Assert.Contains(UiPath.Orchestrator.Resources.Server.Resource.ResourceManager.GetString("AnalyticsDbQueryFailure"), refusal.Message);
    }

    [Fact]
    public async Task IngestionMarkers_StartFromTheHostMarkerOrTheLastEventAndMove()
    {
        using var host = new AnalyticsTestHost(h =>
        {
            h.JobEvents.Rows.AddRange(new[] { new UiJobEvent { Id = 4, TenantId = 1 }, new UiJobEvent { Id = 9, TenantId = 1 }, new UiJobEvent { Id = 12, TenantId = 2 } });
        });
        using (var unitOfWork = host.Resolve<IUnitOfWorkManager>().Begin())
        {
            host.Resolve<IUiPathAnalyticsRepository<UiIngestionMarker>>().Insert(new UiIngestionMarker { TenantId = 0, IngestionEventType = IngestionEventType.QueueItemEvent, Value = 50 });
            unitOfWork.Complete();
        }

        var markers = host.Resolve<IngestionMarkersManager>();

        var jobMarker = await markers.GetOrCreateIngestionMarkerAsync(IngestionEventType.JobEvent, 1);
        var queueMarker = await markers.GetOrCreateIngestionMarkerAsync(IngestionEventType.QueueItemEvent, 1);
        var licenseMarker = await markers.GetOrCreateIngestionMarkerAsync(IngestionEventType.LicenseLogs, 1);
        Assert.Equal((9L, 50L, 0L), (jobMarker.PerTenantValue, queueMarker.PerTenantValue, licenseMarker.PerTenantValue));
        Assert.Equal(jobMarker.Id, (await markers.GetOrCreateIngestionMarkerAsync(IngestionEventType.JobEvent, 1)).Id);

        using (var unitOfWork = host.Resolve<IUnitOfWorkManager>().Begin())
        {
            await markers.UpdateMarkerAsync(IngestionEventType.JobEvent, 15, 1);
            await unitOfWork.CompleteAsync();
        }

        Assert.Equal(15, (await markers.GetOrCreateIngestionMarkerAsync(IngestionEventType.JobEvent, 1)).PerTenantValue);
        Assert.Equal(4, host.Rows<UiIngestionMarker>().Count);
    }
}
