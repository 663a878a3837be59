using System.Threading.Tasks;
using Abp.Dependency;
using Abp.MultiTenancy;
using Castle.MicroKernel.Registration;
using Enterprise.Tests.P007;
using Enterprise.Tests.P422;
using UiPath.Orchestrator.Application.MultiTenancy;
using UiPath.Orchestrator.Application.Sessions;
using UiPath.Orchestrator.Core.Caching;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.MultiTenancy;
using UiPath.Orchestrator.Core.Services.MultiTenancy;
using UiPath.Orchestrator.Core.Services.Users;
using UiPath.Orchestrator.Core.Web;
using Xunit;

namespace Enterprise.Tests.P133;

public class SessionAndPartitionTests
{
    [Fact]
    public async Task The_login_information_gives_the_user_and_the_tenant_only_to_a_tenant_s_session()
    {
        using var host = new PackagesTestHost(typeof(ApplicationPackagesTestModule));
        host.Resolve<IIocManager>().IocContainer.Register(
            Component.For<ITenantManager>().Instance(Proxy.Of<ITenantManager>(call => Task.FromResult(new UiTenant { Id = (int)call.Arguments[0], TenancyName = "acme", Name = "Acme", Key = "acme-key" }))).Named("tenants").IsDefault(),
            Component.For<IUserManager>().Instance(Proxy.Of<IUserManager>(call => Task.FromResult(new UiUser { Id = (long)call.Arguments[0], UserName = "ann", Name = "Ann", Surname = "Lee", EmailAddress = "ann@acme.test" }))).Named("users").IsDefault());
        var sessions = host.Resolve<ISessionAppService>();

        var tenantLogin = await sessions.GetCurrentLoginInformations();
        Assert.Equal((7L, "ann", "Ann", "Lee", "ann@acme.test"), (tenantLogin.User.Id, tenantLogin.User.UserName, tenantLogin.User.Name, tenantLogin.User.Surname, tenantLogin.User.EmailAddress));
        Assert.Equal((1, "acme", "Acme", "acme-key"), (tenantLogin.Tenant.Id, tenantLogin.Tenant.TenancyName, tenantLogin.Tenant.Name, tenantLogin.Tenant.Key));

        host.Session.TenantId = null;
        Assert.Null((await sessions.GetCurrentLoginInformations()).Tenant);
    }

    [Fact]
    public void The_partition_key_is_the_session_tenant_s_key_else_the_request_s_header()
    {
        var headers = Proxy.Of<IHttpHeadersProvider>(call => "header-of-" + call.Arguments[0]);
        var cache = Proxy.Of<ITenantCache>(call => (int)call.Arguments[0] == 1 ? new UiTenantCacheItem { Id = 1, Key = "acme-key" } : null);
        var session = new TestSession { TenantId = 1, UserId = 7 };
        var tenantPartition = new TenantPartitionService(session, cache, headers);

        Assert.Equal("acme-key", tenantPartition.GetMasterPartitionKey());
        session.TenantId = 2;
        Assert.Null(tenantPartition.GetMasterPartitionKey());
        session.TenantId = null;
        Assert.Equal("header-of-TenantID", tenantPartition.GetMasterPartitionKey());
        Assert.Equal("header-of-AccountID", new AccountPartitionService(headers).GetMasterPartitionKey());
    }
}
