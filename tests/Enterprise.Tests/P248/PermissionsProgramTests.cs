using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;
using Abp.Authorization.Users;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.EntityFramework;
using Abp.Runtime.Security;
using Castle.MicroKernel.Registration;
using Enterprise.Tests.P007;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Core.DirectoryService;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.Authorization.Roles;
using UiPath.Orchestrator.Core.Model.MultiTenancy;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Packages.Feeds;
using Xunit;

namespace Enterprise.Tests.P248
{
    [Collection(ProgramHost.Collection)]
    public class PermissionsProgramTests
    {
        /// <summary>
        /// Gives the user (or directory group) of the tenant a new role that has the permissions granted.
        /// </summary>
        internal static async Task GrantAsync(int? tenantId, long userId, params string[] permissions)
        {
            var uowManager = IocManager.Instance.Resolve<IUnitOfWorkManager>();
            using var uow = uowManager.Begin();
            using (uowManager.Current.SetTenantId(tenantId))
            {
                var roleName = "Role" + Guid.NewGuid().ToString("N");
                var roleId = await IocManager.Instance.Resolve<IRepository<UiRole>>().InsertAndGetIdAsync(new UiRole(tenantId, roleName, roleName));
                await IocManager.Instance.Resolve<IRepository<UserRole, long>>().InsertAsync(new UserRole(tenantId, userId, roleId));
                foreach (var permission in permissions)
                {
                    IocManager.Instance.Resolve<IDbContextProvider<UiPathDbContext>>().GetDbContext().Database
                        .ExecuteSqlCommand("INSERT INTO [Permissions] ([Name], [IsGranted], [RoleId]) VALUES (@p0, 1, @p1)", permission, roleId);
                }

                await uow.CompleteAsync();
            }
        }

        /// <summary>
        /// A client signed in as the user of the tenant (null: the host) with the program's application cookie.
        /// </summary>
        internal static HttpClient SignedIn(WebApplication app, int? tenantId, long userId)
        {
            var client = app.GetTestClient();
            var cookie = app.Services.GetRequiredService<IOptionsMonitor<CookieAuthenticationOptions>>().Get(IdentityConstants.ApplicationScheme);
            var identity = new ClaimsIdentity(new[] { new Claim(ClaimTypes.NameIdentifier, userId.ToString()) }, IdentityConstants.ApplicationScheme);
            if (tenantId != null)
            {
                identity.AddClaim(new Claim(AbpClaimTypes.TenantId, tenantId.ToString()));
            }

            var ticket = new AuthenticationTicket(new ClaimsPrincipal(identity), new AuthenticationProperties { IssuedUtc = DateTimeOffset.UtcNow }, IdentityConstants.ApplicationScheme);
            client.DefaultRequestHeaders.Add("Cookie", cookie.Cookie.Name + "=" + cookie.TicketDataFormat.Protect(ticket));
            return client;
        }

        [Fact]
        public async Task A_tenant_user_reads_a_feed_through_a_role_of_its_own_or_of_its_directory_group_that_has_the_permission_and_is_refused_without_it()
        {
            var app = await ProgramHost.AppAsync();
            var feed = new UiPackageFeed { Id = Guid.NewGuid(), Name = StandardFeeds.Processes, NormalizedName = StandardFeeds.ProcessesNormalized, Purpose = FeedType.Processes, ApiKey = "permissions-key" };
            var uowManager = IocManager.Instance.Resolve<IUnitOfWorkManager>();
            int tenantId;
            using (var uow = uowManager.Begin())
            using (uowManager.Current.DisableFilter(AbpDataFilters.MayHaveTenant, AbpDataFilters.MustHaveTenant))
            {
                tenantId = await IocManager.Instance.Resolve<IRepository<UiTenant>>().InsertAndGetIdAsync(new UiTenant { TenancyName = "permissions", Name = "permissions", IsActive = true, Key = "permissions-key" });
                feed.TenantId = tenantId;
                await IocManager.Instance.Resolve<IRepository<UiPackageFeed, Guid>>().InsertAsync(feed);
                await uow.CompleteAsync();
            }

            // The directory puts joe, and not ann, in the group admins, whose orchestrator group
            // user's role grants the feed's read, as user 21's own role does; user 23's role grants
            // only another permission.
            var joe = await AddUserAsync(tenantId, "joe@corp", UserType.DirectoryUser, "Windows", "S-1-5-21-22");
            var ann = await AddUserAsync(tenantId, "ann@corp", UserType.DirectoryUser, "Windows", "S-1-5-21-24");
            var admins = await AddUserAsync(tenantId, "admins@corp", UserType.Group, DirectoryUserManager.GroupIdentityProviderName, "S-1-5-21-30");
            // The directory (Active Directory, not here) answers corp's group lookups while the test
            // runs; the run's container keeps the registration, so any other call, and every call
            // after the test, goes to the program's own client.
            var program = IocManager.Instance.Resolve<IDirectoryClient>();
            var answering = true;
            IocManager.Instance.IocContainer.Register(Component.For<IDirectoryClient>().Named("P248 directory").IsDefault().Instance(Proxy.Of<IDirectoryClient>(call =>
                answering && call.Method.Name == nameof(IDirectoryClient.GetGroupsByUserIdentifierAsync) && call.Arguments is ["corp", string identifier]
                    ? Task.FromResult<IReadOnlyList<DirectoryGroupDto>>(identifier == "S-1-5-21-22" ? new[] { new DirectoryGroupDto { Identifier = "S-1-5-21-30" } } : Array.Empty<DirectoryGroupDto>())
                    : call.Method.Invoke(program, call.Arguments))));
            await GrantAsync(tenantId, 21, "Packages.View");
            await GrantAsync(tenantId, admins, "Packages.View");
            await GrantAsync(tenantId, 23, "Packages.Create");

            try
            {
                foreach (var userId in new[] { 21, joe })
                {
                    Assert.Equal(HttpStatusCode.OK, (await SignedIn(app, tenantId, userId).GetAsync($"/v3/{feed.Id}/query?q=contoso")).StatusCode);
                }

                foreach (var userId in new[] { 23, ann })
                {
                    Assert.Equal(HttpStatusCode.Unauthorized, (await SignedIn(app, tenantId, userId).GetAsync($"/v3/{feed.Id}/query?q=contoso")).StatusCode);
                }
            }
            finally
            {
                answering = false;
            }
        }

        private static async Task<long> AddUserAsync(int tenantId, string userName, UserType type, string loginProvider, string key)
        {
            var uowManager = IocManager.Instance.Resolve<IUnitOfWorkManager>();
            using var uow = uowManager.Begin();
            using (uowManager.Current.SetTenantId(tenantId))
            {
                var user = new UiUser { TenantId = tenantId, UserName = userName, Name = userName, Surname = "S", EmailAddress = userName, Password = "-", Type = type };
                user.Logins = new List<UserLogin> { new UserLogin { TenantId = tenantId, LoginProvider = loginProvider, ProviderKey = key } };
                var id = await IocManager.Instance.Resolve<IRepository<UiUser, long>>().InsertAndGetIdAsync(user);
                await uow.CompleteAsync();
                return id;
            }
        }
    }
}
