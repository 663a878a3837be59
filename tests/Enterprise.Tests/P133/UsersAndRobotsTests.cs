using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Abp.Authorization.Users;
using Abp.Modules;
using Abp.Runtime.Security;
using Enterprise.Tests.P358;
using UiPath.Orchestrator.Application;
using UiPath.Orchestrator.Application.Robot.Interfaces;
using UiPath.Orchestrator.Application.Users;
using UiPath.Orchestrator.Application.Users.Dto;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Model.Authorization.Roles;
using UiPath.Orchestrator.Core.Model.Machine;
using UiPath.Orchestrator.Core.Model.MultiTenancy;
using Xunit;

namespace Enterprise.Tests.P133;

[DependsOn(typeof(UiPathApplicationModule), typeof(CoreTestModule))]
public class ApplicationDataTestModule : AbpModule
{
}

public class UsersAndRobotsTests
{
    [Fact]
    public async Task A_user_is_created_with_its_roles_changed_deactivated_and_signed_in_by_name_and_by_its_login()
    {
        using var host = new CoreTestHost(startupModule: typeof(ApplicationDataTestModule));
        host.Add<UiTenant, int>(new UiTenant { TenancyName = "acme", Name = "Acme" });
        host.Add<UiRole, int>(new UiRole(1, "Administrator", "Administrator"), new UiRole(1, "Robot", "Robot"));
        var users = host.Resolve<IUserService>();

        var ann = await host.InTenantAsync(1, () => users.CreateAsync(new UserDto { UserName = "ann", FullName = "Ann", RolesList = new[] { "Robot" } }, true));
        Assert.Equal(new[] { "Robot" }, ann.RolesList);
        await Assert.ThrowsAsync<BadRequestException>(() => host.InTenantAsync(1, () => users.CreateAsync(new UserDto { UserName = "ann" }, false)));

        ann.RolesList = new[] { "Administrator" };
        await host.InTenantAsync(1, async () => { await users.UpdateWithRolesAndOuAsync(ann); return 0; });
        await host.InTenantAsync(1, async () => { await users.SetActiveAsync(ann.Id, false); return 0; });
        var identity = await host.InTenantAsync(1, () => users.CreateIdentityByUsernameAsync("ann"));
        Assert.Equal(("Administrator", "1"), (identity.FindFirst(AbpClaimTypes.Role).Value, identity.FindFirst(AbpClaimTypes.TenantId).Value));
        Assert.False(host.InUnitOfWork(() => host.Resolve<Abp.Domain.Repositories.IRepository<UiPath.Orchestrator.Core.Model.Authentication.UiUser, long>>().Get(ann.Id)).IsActive);

        host.Add<UserLogin, long>(new UserLogin { TenantId = 1, UserId = ann.Id, LoginProvider = "Robot", ProviderKey = "key-1" });
        Assert.Equal("acme", (await host.InTenantAsync(null, () => users.GetTenantByExternalLogin("Robot", "key-1"))).Name);
        Assert.Equal("ann", (await host.InTenantAsync(null, () => users.GetByExternalLoginAsync(1, "Robot", "key-1"))).UserName);
    }

    [Fact]
    public async Task A_robot_signs_in_to_the_active_tenant_of_its_machine_s_key_only()
    {
        using var host = new CoreTestHost(startupModule: typeof(ApplicationDataTestModule));
        host.Add<UiTenant, int>(new UiTenant { TenancyName = "acme", Name = "Acme" }, new UiTenant { TenancyName = "old", Name = "Old", IsActive = false });
        host.Add<UiMachine, long>(new UiMachine { TenantId = 1, Name = "m1", LicenseKey = "key-1" }, new UiMachine { TenantId = 2, Name = "m2", LicenseKey = "key-2" });
        var robots = host.Resolve<IRobotAuthenticator>();

        var context = await robots.GetLoginContextAsync("key-1");
        Assert.Equal((1, "acme"), (context.TenantId, context.TenancyName));
        Assert.False((await robots.AuthorizeAsync("key-2")).Success);
        Assert.False((await robots.AuthorizeAsync("unknown")).Success);
    }
}
