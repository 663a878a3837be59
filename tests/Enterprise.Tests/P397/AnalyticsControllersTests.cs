using System;
using System.IdentityModel.Tokens.Jwt;
using System.Threading.Tasks;
using Abp.Runtime.Session;
using Enterprise.Tests.P007;
using UiPath.Orchestrator.Analytics.Controllers;
using UiPath.Orchestrator.Analytics.Core.Enums;
using UiPath.Orchestrator.Analytics.Core.Exceptions;
using UiPath.Orchestrator.Analytics.Core.Interfaces;
using UiPath.Orchestrator.Analytics.Web.Controllers;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Analytics.Core.Model;
using UiPath.Orchestrator.Resources.Server;
using Xunit;
using ServerErrorCode = UiPath.Orchestrator.Resources.Enums.ErrorCode;

namespace Enterprise.Tests.P397;

public class AnalyticsControllersTests
{
    private static IAbpSession Session(long? userId, int? tenantId) => Proxy.Of<IAbpSession>(call => call.Method.Name switch
    {
        "get_UserId" => (object)userId,
        "get_TenantId" => (object)tenantId,
        _ => null,
    });

    [Fact]
    public async Task GetJwtToken_SignsTheSessionUserIn_AndAnUnknownUserIsNotAuthorized()
    {
        using var host = new AnalyticsTestHost(h =>
        {
            h.Users.Add(new UiUser { Id = 5, TenantId = 1, EmailAddress = "ana@acme.test" });
            h.Settings["Insights.Portal.AdminUser"] = "admin@acme.test";
            h.Server.GroupIds["Acme-Consumer"] = "g-view";
        });
        await host.GrantAsync(5, "Analytics.View");
        var session = host.Resolve<IAbpSession>();
        var controller = new ApiAuthenticationController(host.Resolve<ISiSenseManager>()) { AbpSession = session };

        string token;
        using (session.Use(1, 5))
        {
            token = await controller.GetJwtToken();
        }

        BadRequestException refusal;
        using (session.Use(1, null))
        {
            refusal = await Assert.ThrowsAsync<BadRequestException>(controller.GetJwtToken);
        }

        Assert.Equal("ana@acme.test", new JwtSecurityTokenHandler().ReadJwtToken(token).Subject);
        Assert.Equal(ServerErrorCode.AnalyticsNotAuthorized, refusal.Code);
        Assert.Contains(Resource.ResourceManager.GetString("AnalyticsNotAuthorized"), refusal.Message);
    }

    [Theory]
    [InlineData(ErrorCode.UserIsHostUser, ServerErrorCode.AnalyticsUserIsHostUser, "AnalyticsUserIsHostUser")]
    [InlineData(ErrorCode.UserHasNoEmail, ServerErrorCode.AnalyticsUserHasNoEmail, "AnalyticsUserHasNoEmail")]
    [InlineData(ErrorCode.TenantNotProvisioned, ServerErrorCode.AnalyticsTenantNotProvisioned, "AnalyticsTenantNotProvisioned")]
    [InlineData(ErrorCode.AdminEmailProhibited, ServerErrorCode.AnalyticsAdminEmailProhibited, "AnalyticsAdminEmailProhibited")]
    [InlineData(ErrorCode.NotAuthorized, ServerErrorCode.AnalyticsUserWithoutInsightsPermissions, "AnalyticsNotAuthorized")]
    public async Task GetJwtToken_TurnsEachRefusalIntoItsServerCode(ErrorCode refusal, ServerErrorCode expected, string key)
    {
        var controller = new ApiAuthenticationController(Proxy.Of<ISiSenseManager>(_ => throw new AnalyticsException(refusal)))
        {
            AbpSession = Session(5, 1),
        };

        var error = await Assert.ThrowsAsync<BadRequestException>(controller.GetJwtToken);

        Assert.Equal(expected, error.Code);
        Assert.Contains(Resource.ResourceManager.GetString(key), error.Message);
    }

    [Fact]
    public async Task GetJwtToken_AnyOtherFailureIsUnknown()
    {
        var controller = new ApiAuthenticationController(Proxy.Of<ISiSenseManager>(_ => throw new TimeoutException()))
        {
            AbpSession = Session(5, 1),
        };

        var error = await Assert.ThrowsAsync<BadRequestException>(controller.GetJwtToken);

        Assert.Equal(ServerErrorCode.Unknown, error.Code);
        Assert.Contains(Resource.ResourceManager.GetString("UnknownError"), error.Message);
    }

    [Theory]
    [InlineData(8, "")]
    [InlineData(9, "AlertMessages_InsightsSisenseCustomTableCount_NearThreshold")]
    [InlineData(10, "AlertMessages_InsightsSisenseCustomTableCount_OverThreshold")]
    [InlineData(11, "AlertMessages_InsightsSisenseCustomTableCount_OverThreshold")]
    public async Task GetTableCountInfo_WarnsFromNinetyPercentOfTheThreshold(int tables, string message)
    {
        using var host = new AnalyticsTestHost(h =>
        {
            for (var i = 0; i < tables; i++)
            {
                h.PerQueueTables.Add(new UiPerQueueTablesView { QueueName = "Queue" + i });
            }
            h.AnalyticsSettings["Insights.SisenseCustomTable.Threshold"] = "10";
        });
        var controller = new SisenseCustomTableThresholdController(host.Resolve<ISisenseCustomTableService>()) { AbpSession = Session(5, 1) };

        var info = await controller.GetTableCountInfo();

        Assert.Equal((tables, 10, message == "" ? "" : Resource.ResourceManager.GetString(message)), (info.TableCount, info.Threshold, info.Message));
    }

    [Fact]
    public async Task GetTableCountInfo_NeedsATenant()
    {
        var controller = new SisenseCustomTableThresholdController(Proxy.Of<ISisenseCustomTableService>(_ => Task.FromResult(0)))
        {
            AbpSession = Session(5, null),
        };

        await Assert.ThrowsAnyAsync<Exception>(controller.GetTableCountInfo);
    }
}
