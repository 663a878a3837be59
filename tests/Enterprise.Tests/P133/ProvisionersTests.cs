using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Orchestrator.Resources.Server;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.UI;
using Castle.MicroKernel.Registration;
using Enterprise.Tests.P007;
using Enterprise.Tests.P358;
using Enterprise.Tests.P422;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using UiPath.Orchestrator.Application.Audit;
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Application.OData;
using UiPath.Orchestrator.Application.Provisioning;
using UiPath.Orchestrator.Application.Users;
using UiPath.Orchestrator.Application.Users.Dto;
using UiPath.Orchestrator.Core.ActiveDirectory;
using UiPath.Orchestrator.Core.Database;
using UiPath.Orchestrator.Core.DirectoryService;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model.Audit;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.Robot;
using UiPath.Orchestrator.Core.Options;
using UiPath.Orchestrator.DataContracts;
using Xunit;

namespace Enterprise.Tests.P133;

public class ProvisionersTests
{
    /// <summary>
    /// The application module over the packages host, with robots, audit rows and the users of
    /// the host's user service in memory, and a directory that the test fills.
    /// </summary>
    private sealed class Setup : IDisposable
    {
        public readonly PackagesTestHost Host = new(typeof(ApplicationPackagesTestModule));
        public readonly MemoryRepository<UiRobot, long> Robots = new();
        public readonly MemoryRepository<UiAuditLog> AuditLogs = new();
        public readonly MemoryRepository<UiAuditLogEntity> AuditEntities = new();
        public readonly UserRows Users = new();
        public readonly List<string> Locks = new();
        public readonly List<UiUser> DirectoryUsers = new();
        public readonly List<UiUser> Groups = new();
        public bool WorkspacesEnabled = true;

        public Setup()
        {
            Host.Resolve<IIocManager>().IocContainer.Register(
                Component.For<IRepository<UiRobot, long>>().Instance(Robots),
                Component.For<IUiPathRepository<UiAuditLog>>().Instance(AuditLogs),
                Component.For<IUiPathRepository<UiAuditLogEntity>>().Instance(AuditEntities),
                Component.For<IOptions<MaintenanceModeOptions>>().Instance(Options.Create(new MaintenanceModeOptions())),
                Component.For<IUserService>().Instance(Users).IsDefault(),
                Component.For<IPersonalWorkspaceFeatureChecker>().Instance(Proxy.Of<IPersonalWorkspaceFeatureChecker>(call =>
                    call.Method.Name == nameof(IPersonalWorkspaceFeatureChecker.IsPWFeatureEnabledAsync) ? Task.FromResult(WorkspacesEnabled) : Task.CompletedTask)).Named("workspaces").IsDefault(),
                Component.For<IDatabaseCommands>().Instance(Proxy.Of<IDatabaseCommands>(call => { Locks.Add((string)call.Arguments[0]); return Task.CompletedTask; })).Named("locks").IsDefault(),
                Component.For<IDirectoryUserManager>().Instance(Proxy.Of<IDirectoryUserManager>(call => call.Method.Name switch
                {
                    "get_Protocol" => new ActiveDirectoryProtocol(),
                    nameof(IDirectoryUserManager.GetUserAsync) => Task.FromResult(DirectoryUsers.FirstOrDefault(u => u.UserName == new ActiveDirectoryProtocol().GetUserName((string)call.Arguments[0], (string)call.Arguments[1]))),
                    nameof(IDirectoryUserManager.GetGroupsByUserIdentifierAsync) => Task.FromResult<IEnumerable<UiUser>>(Groups),
                    nameof(IDirectoryUserManager.ConvertToDirectoryUserAsync) => Convert((UiUser)call.Arguments[0], (string)call.Arguments[1]),
                    _ => throw new NotSupportedException(call.Method.Name),
                })).Named("directory").IsDefault());
        }

        public T Resolve<T>() => Host.Resolve<T>();

        public UiRobot Robot(long userId, bool attended) => Robots.Rows.SingleOrDefault(r => r.UserId == userId && (r.Type == RobotType.Unattended) != attended);

        /// <summary>
        /// The sentences of the audit records, as the audit store lists them to the tenant.
        /// </summary>
        public async Task<List<string>> AuditSentencesAsync()
        {
            var store = Resolve<AuditDatabaseStore>();
            store.Session = Proxy.Of<IUiSession>(call => call.Method.Name == "get_TenantId" ? Host.Session.TenantId : null);
            store.TenantManager = Proxy.Of<UiPath.Orchestrator.Core.Services.MultiTenancy.ITenantManager>(_ => Task.FromResult(new UiPath.Orchestrator.Core.Model.MultiTenancy.UiTenant { Id = 1 }));
            foreach (var log in AuditLogs.Rows)
            {
                log.Entities = AuditEntities.Rows.Where(e => e.AuditLogId == log.Id).ToList();
            }

            var listed = await Host.Request(() => store.FindAllAsync(new QueryOptions<AuditLogDto, long>(null)));
            return listed.Data.Select(d => d.OperationText).ToList();
        }

        private static Task Convert(UiUser user, string loginName)
        {
            user.Type = UserType.DirectoryUser;
            user.UserName = new ActiveDirectoryProtocol().GetUserName(loginName.Split('\\')[0], loginName.Split('\\')[1]);
            return Task.CompletedTask;
        }

        public void Dispose() => Host.Dispose();
    }

    /// <summary>
    /// The host's user service over a list of copies: a created user is answered as a new
    /// object, as stored.
    /// </summary>
    internal sealed class UserRows : IUserService
    {
        public List<UserDto> Rows { get; } = new();

        private static UserDto Copy(UserDto user) => JsonConvert.DeserializeObject<UserDto>(JsonConvert.SerializeObject(user));

        public Task<UserDto> CreateAsync(UserDto userDto, bool generateRandomPassword)
        {
            var stored = Copy(userDto);
            stored.Id = Rows.Count + 10;
            stored.RobotProvision = null;
            stored.UnattendedRobot = null;
            Rows.Add(stored);
            return Task.FromResult(Copy(stored));
        }

        public Task UpdateWithRolesAndOuAsync(UserDto userDto)
        {
            Rows[Rows.FindIndex(u => u.Id == userDto.Id)] = Copy(userDto);
            return Task.CompletedTask;
        }

        public Task SetActiveAsync(long userId, bool active) => Task.CompletedTask;

        public Task<System.Security.Claims.ClaimsPrincipal> CreateIdentityByUsernameAsync(string username) => throw new NotSupportedException();

        public Task<UiPath.Orchestrator.Application.MultiTenancy.Dto.TenantDto> GetTenantByExternalLogin(string loginProvider, string providerKey) => throw new NotSupportedException();

        public Task<UiUser> GetCurrentUser() => throw new NotSupportedException();

        public Task<UiUser> GetByExternalLoginAsync(int? tenantId, string loginProvider, string providerKey) => throw new NotSupportedException();
    }

    private static UserDto LocalUser() => new()
    {
        UserName = "jdoe", Type = UserType.UserDefined, LicenseType = RobotType.Attended, MayHaveRobotSession = true, MayHaveUnattendedSession = true, MayHavePersonalWorkspace = true,
        RobotProvision = new AttendedRobotDto(),
        UnattendedRobot = new UnattendedRobotDto { UserName = @"corp\svc-jdoe", ExecutionSettings = new DynamicPropertiesDto { DynamicProperties = { ["LoggingLevel"] = "Verbose" } } },
    };

    [Fact]
    public async Task A_local_user_is_created_with_its_robots_and_workspace_updated_without_its_attended_robot_and_deactivated_without_robots()
    {
        using var setup = new Setup();
        var provisioner = setup.Resolve<LocalProvisioner>();

        var user = await setup.Host.Request(() => provisioner.CreateUserAsync(LocalUser()));

        Assert.Equal((@"autogen\jdoe", RobotType.Attended, "jdoe"), (setup.Robot(user.Id, true).Username, setup.Robot(user.Id, true).Type, setup.Robot(user.Id, true).Name));
        Assert.Equal((@"corp\svc-jdoe", "{\"LoggingLevel\":\"Verbose\"}"), (setup.Robot(user.Id, false).Username, setup.Robot(user.Id, false).ExecutionSettings));
        Assert.Equal(user.Id, Assert.Single(setup.Host.Folders.Rows).OwnerId);

        user.MayHaveRobotSession = false;
        user.UnattendedRobot.UserName = @"corp\svc-jdoe2";
        await setup.Host.Request(() => provisioner.UpdateUserAsync(user));
        Assert.Null(setup.Robot(user.Id, true));
        Assert.Equal(@"corp\svc-jdoe2", setup.Robot(user.Id, false).Username);
        Assert.Single(setup.Host.Folders.Rows);

        await setup.Host.Request(() => provisioner.ChangeUserStatusAsync(user, false));
        Assert.Empty(setup.Robots.Rows);
        var saved = Assert.Single(setup.Users.Rows);
        Assert.Equal((false, false, (UnattendedRobotDto)null), (saved.IsActive, saved.MayHaveUnattendedSession, saved.UnattendedRobot));
    }

    [Fact]
    public async Task Without_the_workspace_feature_a_user_gets_no_workspace_and_a_user_defined_robot_login_is_kept()
    {
        using var setup = new Setup { WorkspacesEnabled = false };
        var user = LocalUser();
        user.RobotProvision.UserName = @"corp\jdoe";

        user = await setup.Host.Request(() => setup.Resolve<LocalProvisioner>().CreateUserAsync(user));

        Assert.Empty(setup.Host.Folders.Rows);
        Assert.Equal(@"corp\jdoe", setup.Robot(user.Id, true).Username);
    }

    [Fact]
    public async Task A_change_that_cannot_be_provisioned_is_refused_before_anything_is_saved()
    {
        using var setup = new Setup();
        setup.Robots.Insert(new UiRobot { UserId = 99, Username = @"corp\svc-jdoe", Type = RobotType.Unattended });
        var provisioner = setup.Resolve<LocalProvisioner>();

        var noName = LocalUser();
        noName.UserName = " ";
        var noLogin = LocalUser();
        noLogin.UnattendedRobot.UserName = null;

        foreach (var user in new[] { noName, noLogin, LocalUser() })
        {
            await Assert.ThrowsAsync<UserFriendlyException>(() => setup.Host.Request(() => provisioner.CreateUserAsync(user)));
        }

        Assert.Empty(setup.Users.Rows);
        Assert.Single(setup.Robots.Rows);
    }

    [Fact]
    public async Task A_directory_user_signing_in_through_the_tenant_s_groups_is_provisioned_once_and_audited()
    {
        using var setup = new Setup();
        setup.Groups.Add(new UiUser { UserName = "Sales", AllowedSessions = SessionTypes.User, MayHavePersonalWorkspace = true });
        setup.Groups.Add(new UiUser { UserName = "Ops", AllowedSessions = SessionTypes.Robot, RestrictToPersonalWorkspace = true });
        var directoryUser = new DirectoryUserDto { Domain = "corp", Identifier = Guid.NewGuid().ToString(), IdentityName = "jdoe" };

        var user = await setup.Host.Request(() => setup.Resolve<IdentityDirectoryProvisioner>().ProvisionUserAsync(directoryUser));

        Assert.Equal((UserType.Directory, UserProvisionType.Automatic, true, true, false), (user.Type, user.ProvisionType, user.MayHaveUserSession, user.MayHaveRobotSession, user.MayHaveUnattendedSession));
        Assert.Equal($"DirectoryProvisioning.corp.{directoryUser.Identifier}", Assert.Single(setup.Locks));
        Assert.Empty(setup.Robots.Rows);
        Assert.Equal(user.Id, Assert.Single(setup.Host.Folders.Rows).OwnerId);
        Assert.Equal(new[] { string.Format(Resource.Audit_DirectoryObjects_PersonalWorkspaceSynchronized, setup.Host.Folders.Rows.Single().DisplayName, "jdoe"), string.Format(Resource.Audit_DirectoryObjects_UserProvisioned, "jdoe", "Sales, Ops") }, await setup.AuditSentencesAsync());

        setup.Groups.Clear();
        Assert.Null(await setup.Host.Request(() => setup.Resolve<IdentityDirectoryProvisioner>().ProvisionUserAsync(new DirectoryUserDto { Domain = "corp", Identifier = "x", IdentityName = "nobody" })));
    }

    [Fact]
    public async Task A_user_made_by_hand_under_the_directory_user_s_name_becomes_the_directory_user_s()
    {
        using var setup = new Setup();
        setup.DirectoryUsers.Add(new UiUser { Id = 5, UserName = "jdoe@corp", Type = UserType.User, AllowedSessions = SessionTypes.User });

        var user = await setup.Host.Request(() => setup.Resolve<IdentityDirectoryProvisioner>().ProvisionUserAsync(new DirectoryUserDto { Domain = "CORP", Identifier = "s-1", IdentityName = "JDoe" }));

        Assert.Equal((5L, UserType.DirectoryUser, true), (user.Id, setup.DirectoryUsers[0].Type, user.MayHaveUserSession));
        Assert.Empty(setup.Users.Rows);
        Assert.Equal(string.Format(Resource.Audit_DirectoryObjects_UserMapped, "jdoe@corp", "jdoe@corp"), Assert.Single(await setup.AuditSentencesAsync()));
    }

    [Fact]
    public async Task A_directory_user_s_attended_robot_logs_in_as_the_directory_login_and_keeps_its_license_type()
    {
        using var setup = new Setup();
        var user = new UserDto { Id = 3, UserName = "jdoe", Domain = "corp", Type = UserType.Directory, MayHaveRobotSession = true, RobotProvision = new AttendedRobotDto() };
        setup.Users.Rows.Add(user);
        setup.Robots.Insert(new UiRobot { UserId = 3, Type = RobotType.StudioX, Username = "old" });

        await setup.Host.Request(() => setup.Resolve<IdentityDirectoryProvisioner>().UpdateUserAsync(user));

        var robot = Assert.Single(setup.Robots.Rows);
        Assert.Equal((@"corp\jdoe", "jdoe@corp", RobotType.StudioX), (robot.Username, robot.Name, robot.Type));
    }
}
