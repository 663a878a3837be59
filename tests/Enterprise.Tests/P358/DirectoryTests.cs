using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Authorization.Users;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Notifications;
using Abp.Runtime.Session;
using Castle.MicroKernel.Registration;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Core.ActiveDirectory;
using UiPath.Orchestrator.Core.DirectoryService;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.Authorization.Roles;
using UiPath.Orchestrator.Core.Services.Alerts;
using UiPath.Orchestrator.Core.Services.Users;
using UiPath.Orchestrator.DataContracts;
using Xunit;

namespace Enterprise.Tests.P358;

public class DirectoryTests
{
    [Fact]
    public void Protocol_BuildsAndReadsUserAndLoginNames()
    {
        var protocol = new ActiveDirectoryProtocol();

        Assert.Equal("bob@corp", protocol.GetUserName("CORP", "Bob"));
        Assert.Equal(@"corp\bob", protocol.GetLoginName("CORP", "Bob"));
        Assert.Equal(("corp", "bob"), protocol.ParseUserName(" bob @ corp "));
        Assert.Equal(("corp", "bob"), protocol.ParseLoginName(@"corp\bob"));
        Assert.False(protocol.TryParseLoginName(@"a\b\c", out _, out _));
        Assert.Throws<ArgumentException>(() => protocol.ParseUserName("@corp"));
    }

    [Fact]
    public void Domains_AreNamedByTheResolver_AndOnesItCantResolveAreLeftOut()
    {
        var resolver = new Resolver(new Dictionary<string, string> { ["corp.example.com"] = "CORP" });

        var domain = DomainDto.Create("corp.example.com", "CORP.example.com", resolver);

        Assert.Equal(("corp.example.com", "CORP", true), (domain.Name, domain.DisplayName, domain.IsDefault));
        Assert.Null(DomainDto.Create("other.example.com", resolver));
    }

    [Fact]
    public async Task ImportingAGroup_CreatesItsUsersWithTheirWindowsLogin_RolesAndAlerts_AndSkipsOneThatFails()
    {
        using var host = new DirectoryHost();
        host.Roles.Rows.Add(new UiRole { Id = 4, Name = "Robot", TenantId = 1 });
        host.Users.Rows.Add(new UiUser { Id = 50, UserName = "dup", TenantId = 1 });
        host.Client.Members.AddRange(new[]
        {
            new DirectoryUserDto { Domain = "corp", Identifier = "S-1-5-21-7", IdentityName = "ann", FirstName = "Ann", LastName = "Lee" },
            new DirectoryUserDto { Domain = "corp", Identifier = "S-1-5-21-8", IdentityName = "dup" },
        });
        host.Users.Rows.Add(new UiUser { Id = 51, UserName = "dup", TenantId = 1 });

        await host.RunAsync(manager => manager.ImportGroupAsync("corp", "robots", new[] { "Robot" }, new long[] { 9 }));

        var ann = host.Users.Rows.Single(u => u.UserName == "ann");
        Assert.Equal((UserType.User, "S-1-5-21-7", "Windows", 1), (ann.Type, ann.Logins.Single().ProviderKey, ann.Logins.Single().LoginProvider, ann.Logins.Single().TenantId));
        Assert.Equal(4, host.UserRoles.Rows.Single(r => r.UserId == ann.Id).RoleId);
        Assert.Equal(9, host.OrganizationUnits.Rows.Single(o => o.UserId == ann.Id).OrganizationUnitId);
        Assert.Contains(host.Subscriptions, s => s.UserId == ann.Id && s.TenantId == 1);
        Assert.Equal(2, host.Users.Rows.Count(u => u.UserName == "dup"));
    }

    [Fact]
    public async Task DecoratingAGroup_RecordsItsSecurityIdentifier_AndOnlyPlainUsersBecomeDirectoryUsers()
    {
        using var host = new DirectoryHost();
        host.Client.Groups["admins"] = new DirectoryGroupDto { Domain = "corp", Identifier = "S-1-5-21-9", IdentityName = "admins", Name = "Admins" };
        var group = new UiUser();
        var plain = new UiUser { Id = 3, UserName = "joe", Type = UserType.User, TenantId = 1 };
        host.Users.Rows.Add(plain);

        await host.RunAsync(async manager =>
        {
            await manager.DecorateUserAsync(group, "corp", "admins", UserType.Group);
            await manager.ConvertToDirectoryUserAsync(plain, @"corp\joe");
            await Assert.ThrowsAsync<NotSupportedException>(() => manager.ConvertToDirectoryUserAsync(group, @"corp\admins"));
        });

        Assert.Equal((UserType.Group, "admins@corp", "Admins"), (group.Type, group.UserName, group.Name));
        Assert.Equal(("GroupSID", "S-1-5-21-9"), (group.Logins.Single().LoginProvider, group.Logins.Single().ProviderKey));
        Assert.Equal(@"S-1-5-21-9", group.GetDirectoryIdentifier());
        Assert.Equal((UserType.DirectoryUser, "joe@corp"), (plain.Type, plain.UserName));
    }

    private sealed class Resolver : IDomainResolver
    {
        private readonly Dictionary<string, string> _names;

        public Resolver(Dictionary<string, string> names) => _names = names;

        public string Resolve(string name) => _names.TryGetValue(name, out var value) ? value : null;
    }

    private sealed class DirectoryHost : IDisposable
    {
        private readonly CoreTestHost _host;

        public DirectoryHost()
        {
            _host = new CoreTestHost(ioc => ioc.IocContainer.Register(
                Component.For<IRepository<UiUser, long>>().Instance(Users),
                Component.For<IRepository<UserLogin, long>>().Instance(Logins),
                Component.For<IRepository<UiRole, int>>().Instance(Roles),
                Component.For<IRepository<UserRole, long>>().Instance(UserRoles),
                Component.For<IRepository<UserOrganizationUnit, long>>().Instance(OrganizationUnits)));
        }

        public MemoryRepository<UiUser> Users { get; } = new MemoryRepository<UiUser>();

        public MemoryRepository<UserLogin> Logins { get; } = new MemoryRepository<UserLogin>();

        public MemoryRepository<UiRole, int> Roles { get; } = new MemoryRepository<UiRole, int>();

        public MemoryRepository<UserRole> UserRoles { get; } = new MemoryRepository<UserRole>();

        public MemoryRepository<UserOrganizationUnit> OrganizationUnits { get; } = new MemoryRepository<UserOrganizationUnit>();

        public List<NotificationSubscriptionInfo> Subscriptions => _host.InUnitOfWork(() => _host.Resolve<IRepository<NotificationSubscriptionInfo, Guid>>().GetAllList());

        public DirectoryClient Client { get; } = new DirectoryClient();

        public async Task RunAsync(Func<DirectoryUserManager, Task> action)
        {
            var session = _host.Resolve<IAbpSession>();
            var unitOfWorkManager = _host.Resolve<IUnitOfWorkManager>();
            using (session.Use(1, null))
            using (var unitOfWork = unitOfWorkManager.Begin())
            {
                var manager = new DirectoryUserManager(_host.Resolve<AlertSubscriptionsManager>(), unitOfWorkManager, Client, new ActiveDirectoryProtocol(),
                    session, _host.Resolve<UserManager>(), Castle.Core.Logging.NullLogger.Instance, Options.Create(new DirectorySettings()));
                await action(manager);
                await unitOfWork.CompleteAsync();
            }
        }

        public void Dispose() => _host.Dispose();
    }

    private sealed class DirectoryClient : IDirectoryClient
    {
        public List<DirectoryUserDto> Members { get; } = new List<DirectoryUserDto>();

        public Dictionary<string, DirectoryGroupDto> Groups { get; } = new Dictionary<string, DirectoryGroupDto>();

        public Task<IReadOnlyList<DomainDto>> GetDomainsAsync() => throw new NotSupportedException();

        public Task<DirectoryUserDto> GetUserByIdentifierAsync(string domain, string identifier) => throw new NotSupportedException();

        public Task<DirectoryUserDto> GetUserByNameAsync(string domain, string name) => Task.FromResult(Members.FirstOrDefault(m => m.IdentityName == name));

        public Task<DirectoryGroupDto> GetGroupByIdentifierAsync(string domain, string identifier) => throw new NotSupportedException();

        public Task<DirectoryGroupDto> GetGroupByNameAsync(string domain, string name)
            => Task.FromResult(Groups.TryGetValue(name, out var group) ? group : new DirectoryGroupDto { Domain = domain, IdentityName = name, Name = name });

        public Task<IReadOnlyList<DirectoryGroupDto>> GetGroupsByUserIdentifierAsync(string domain, string identifier) => throw new NotSupportedException();

        public Task<IReadOnlyList<DirectoryGroupDto>> GetGroupsByUserNameAsync(string domain, string name) => throw new NotSupportedException();

        public Task<IReadOnlyList<DirectoryUserDto>> GetUsersByGroupAsync(string domain, string name) => Task.FromResult<IReadOnlyList<DirectoryUserDto>>(Members);

        public Task<IReadOnlyList<DirectoryObjectDto>> SearchAsync(string domainName, string input, SearchContext context) => throw new NotSupportedException();
    }
}
