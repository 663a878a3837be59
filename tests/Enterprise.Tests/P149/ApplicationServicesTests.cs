using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using IdentityServer4.EntityFramework.Entities;
using IdentityServer4.EntityFramework.Options;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using UiPath.DataProtection;
using UiPath.IdentityServer.Application;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.IdentityServer.Application.Filtering;
using UiPath.IdentityServer.Application.Services;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Common;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using Xunit;
using IdpEntity = UiPath.IdentityServer.Infrastructure.Data.Entities.ExternalIdentityProvider;

namespace Enterprise.Tests.P149
{
    /// <summary>
    /// The application services as AddApplicationServices registers them for the web program,
    /// over the program's own contexts with SQLite in memory instead of SQL Server.
    /// </summary>
    public class ApplicationServicesTests : IDisposable
    {
        private readonly SqliteConnection _appConnection = new SqliteConnection("DataSource=:memory:");
        private readonly SqliteConnection _configConnection = new SqliteConnection("DataSource=:memory:");
        private readonly LocationService _locationService = new LocationService();
        private readonly IHost _host;
        private readonly IServiceScope _scope;

        public ApplicationServicesTests()
        {
            _appConnection.Open();
            _configConnection.Open();
            _host = new HostBuilder().ConfigureServices((context, services) =>
            {
                services.Configure<AppSettings>(_ => { });
                services.AddApplicationServices(new AppSettings { LocationServiceAddress = "https://location.test" }, context.HostingEnvironment);
                services.AddDbContext<ApplicationDbContext>(o => o.UseSqlite(_appConnection));
                services.AddSingleton(new ConfigurationStoreOptions());
                services.AddDbContext<UiPath.IdentityServer.Infrastructure.Data.IdentityServerConfigurationDbContext>(o => o.UseSqlite(_configConnection));
                services.AddDistributedMemoryCache();
                services.AddMemoryCache();
                services.AddHttpContextAccessor();
                services.AddSingleton<ILookupNormalizer, UpperInvariantLookupNormalizer>();
                services.AddSingleton<IUiPathDataProtectionProvider, PartitionProtection>();
                services.AddHttpClient<IUserOrgsMappingService, UserOrgsMappingService>()
                    .ConfigurePrimaryHttpMessageHandler(() => _locationService);
            }).Build();
            _host.Services.GetRequiredService<IHttpContextAccessor>().HttpContext = new DefaultHttpContext();
            _scope = _host.Services.CreateScope();
            Get<ApplicationDbContext>().Database.EnsureCreated();
            Get<UiPath.IdentityServer.Infrastructure.Data.IdentityServerConfigurationDbContext>().Database.EnsureCreated();
        }

        private T Get<T>() => _scope.ServiceProvider.GetRequiredService<T>();

        public void Dispose()
        {
            _scope.Dispose();
            _host.Dispose();
            _appConnection.Dispose();
            _configConnection.Dispose();
        }

        private Task<Partition> CreateOrganizationAsync() =>
            Get<IPartitionService>().CreateAsync(new Partition { GlobalId = Guid.NewGuid(), Type = PartitionType.Organization });

        [Fact]
        public async Task NewPartitionGetsTheBuiltInGroups_WhichCannotBeDeleted()
        {
            var partition = await CreateOrganizationAsync();
            var groups = Get<IGroupService>();

            var created = await groups.GetGroupsAsync(partition.Id);

            Assert.Equal(Constants.WellKnownGroupIds.Values.OrderBy(id => id), created.Select(g => g.Id).OrderBy(id => id));
            Assert.Contains(created, g => g.Name == "Everyone");
            var everyone = Constants.WellKnownGroupIds[Constants.WellKnownGroups.Everyone];
            await Assert.ThrowsAsync<ConflictException>(() => groups.DeleteAsync(partition.Id, everyone));
            Assert.NotNull(await groups.GetAsync(partition.Id, everyone));
        }

        [Fact]
        public async Task ClientIdIsStoredInLowerCase_AndReadBackWithItsCollections()
        {
            var clients = Get<IClientService>();
            await clients.CreateAsync(new Client
            {
                ClientId = "Robot-A",
                AllowedScopes = new List<ClientScope> { new ClientScope { Scope = "orchestrator" } },
                Properties = new List<ClientProperty> { new ClientProperty { Key = "robot", Value = "1" } }
            });

            var stored = await Get<IServiceScopeFactory>().CreateScope().ServiceProvider
                .GetRequiredService<IClientService>().GetAsync("ROBOT-a");

            Assert.Equal("robot-a", stored.ClientId);
            Assert.Equal("orchestrator", Assert.Single(stored.AllowedScopes).Scope);
            Assert.True(await clients.ClientContainsPropertyAsync("Robot-A", "robot"));
        }

        [Fact]
        public async Task UsableProviders_MergeHostAndPartitionBySchemeUntilOneIsExclusive()
        {
            var db = Get<ApplicationDbContext>();
            var host = new Partition { GlobalId = Guid.NewGuid(), Type = PartitionType.Host };
            db.Partitions.Add(host);
            await db.SaveChangesAsync();
            var organization = await CreateOrganizationAsync();
            var own = new IdpEntity { PartitionId = organization.Id, AuthenticationScheme = "oidc", DisplayName = "Own OIDC", IsActive = true };
            db.ExternalIdentityProviders.AddRange(
                own,
                new IdpEntity { PartitionId = host.Id, AuthenticationScheme = "oidc", DisplayName = "Host OIDC", IsActive = true },
                new IdpEntity { PartitionId = host.Id, AuthenticationScheme = "saml", DisplayName = "Host SAML", IsActive = true },
                new IdpEntity { PartitionId = organization.Id, AuthenticationScheme = "ldap", DisplayName = "Off", IsActive = false });
            await db.SaveChangesAsync();
            var providers = Get<IExternalIdentityProviderService>();

            var merged = await providers.GetAllUsableProvidersAsync(organization);

            Assert.Equal(new[] { "Own OIDC", "Host SAML" }, merged.Select(p => p.DisplayName));

            await providers.SetIsExclusiveAsync(await providers.GetAsync(own.Id));
            var exclusive = await providers.GetAllUsableProvidersAsync(organization);

            Assert.Equal("Own OIDC", Assert.Single(exclusive).DisplayName);
        }

        [Fact]
        public async Task UsableProviders_AreServedFromTheCacheUntilAProviderChanges()
        {
            var organization = await CreateOrganizationAsync();
            var db = Get<ApplicationDbContext>();
            db.ExternalIdentityProviders.Add(new IdpEntity { PartitionId = organization.Id, AuthenticationScheme = "oidc", DisplayName = "First", IsActive = true });
            await db.SaveChangesAsync();
            var providers = Get<IExternalIdentityProviderService>();
            Assert.Single(await providers.GetAllUsableProvidersAsync(organization));

            db.ExternalIdentityProviders.Add(new IdpEntity { PartitionId = organization.Id, AuthenticationScheme = "saml", DisplayName = "Second", IsActive = true });
            await db.SaveChangesAsync();

            var cached = await providers.GetAllUsableProvidersAsync(organization);
            Assert.Equal("First", Assert.Single(cached).DisplayName);
        }

        [Fact]
        public async Task LoginAttemptsAreAuditedWithTheirResult_AndListedNewestFirst()
        {
            var organization = await CreateOrganizationAsync();
            var user = new ApplicationUser { UserName = "ann", MasterPartitionId = organization.Id, IsActive = true, CreationTime = DateTime.UtcNow };
            Get<ApplicationDbContext>().Users.Add(user);
            await Get<ApplicationDbContext>().SaveChangesAsync();
            var audit = Get<IAuditService>();

            await audit.AuditLoginAttemptAsync(SignInResult.Failed, user, "ann");
            await audit.AuditLoginAttemptAsync(SignInResult.LockedOut, user, "ann");
            await audit.AuditLoginAttemptAsync(SignInResult.Failed, null, "nobody");

            var page = await audit.GetLoginAttemptsAsync(user.Id, null, new PagingOptions { Top = 10 },
                new SortOptions { SortBy = nameof(UserLoginAttempt.Id), SortOrder = SortOrder.Desc });

            Assert.Equal(2, page.TotalCount);
            Assert.Equal(new[] { LoginAttemptResult.LockedOut, LoginAttemptResult.InvalidPassword }, page.Results.Select(a => a.Result));
            var unknown = await Get<ApplicationDbContext>().UserLoginAttempts.SingleAsync(a => a.UserNameOrEmailAddress == "nobody");
            Assert.Equal(LoginAttemptResult.InvalidUserNameTenancyName, unknown.Result);
        }

        [Fact]
        public async Task ALoginOverIPv6_IsAuditedWithItsIPv6Address()
        {
            var context = new DefaultHttpContext();
            context.Connection.RemoteIpAddress = IPAddress.Parse("2001:db8::10");
            context.Connection.LocalIpAddress = IPAddress.Parse("2001:db8::1");
            Get<IHttpContextAccessor>().HttpContext = context;

            await Get<IAuditService>().AuditLoginAttemptAsync(SignInResult.Failed, null, "ann");

            Assert.Equal("2001:db8::10", (await Get<ApplicationDbContext>().UserLoginAttempts.SingleAsync()).ClientIpAddress);
        }

        [Fact]
        public async Task ExternalLoginOfAnUnknownUser_IsAuditedAsUnknownExternalLogin()
        {
            var audit = Get<IAuditService>();

            await audit.AuditExternalLoginAttemptAsync(SignInResult.Success, null);
            await audit.AuditExternalLoginAttemptAsync(SignInResult.Failed, null);

            var results = await Get<ApplicationDbContext>().UserLoginAttempts.OrderBy(a => a.Id).Select(a => a.Result).ToListAsync();
            Assert.Equal(new[] { LoginAttemptResult.UnknownExternalLogin, LoginAttemptResult.ExternalFailedAuthentication }, results);
        }

        [Fact]
        public async Task UserOrganizations_AreTheActiveOrganizationsOfActiveInvitedUsers_NamedByTheLocationService()
        {
            var db = Get<ApplicationDbContext>();
            var active = await CreateOrganizationAsync();
            var inactive = await CreateOrganizationAsync();
            inactive.Status = PartitionStatus.Inactive;
            foreach (var partition in new[] { active, inactive })
            {
                db.Users.Add(new ApplicationUser
                {
                    UserName = "ann" + partition.Id, NormalizedEmail = "ANN@EXAMPLE.COM", MasterPartitionId = partition.Id,
                    IsActive = true, InvitationAccepted = true
                });
            }
            await db.SaveChangesAsync();

            var organizations = await Get<IUserOrgsMappingService>().GetUserOrganizationsLocalAsync("oidc", "key", "ann@example.com");

            var organization = Assert.Single(organizations);
            Assert.Equal(active.GlobalId, organization.GlobalId);
            Assert.Equal("org-" + active.GlobalId, organization.Name);
            Assert.Equal("https://location.test/api/requestrouting/organization/orgNames", _locationService.LastRequestUri);
        }

        [Fact]
        public async Task MessageTemplatesAreStoredSanitized()
        {
            var partition = await CreateOrganizationAsync();

            var template = await Get<IMessageTemplateService>().CreateAsync(new MessageTemplate
            {
                Name = "Welcome",
                PartitionId = partition.Id,
                Value = "<p class=\"lead\">Hi</p><script>alert(1)</script><a href=\"javascript:alert(1)\">x</a><img src=\"https://cdn.test/a.png\">"
            });

            Assert.Equal("<p class=\"lead\">Hi</p><a>x</a><img src=\"https://cdn.test/a.png\">", template.Value);
        }

        [Fact]
        public async Task ApiResourceNamesAreStoredInLowerCase()
        {
            var resources = Get<IApiResourceService>();

            await resources.CreateAsync(new ApiResource { Name = "Reports" });

            Assert.NotNull(await resources.GetAsync("reports"));
            Assert.True(await resources.DeleteAsync("REPORTS"));
        }

        [Fact]
        public async Task SensitiveSettingsAreStoredProtected_AndAnEmptyValueKeepsTheStoredOne()
        {
            var db = Get<ApplicationDbContext>();
            db.Partitions.Add(new Partition { GlobalId = Guid.NewGuid(), Type = PartitionType.Host });
            await db.SaveChangesAsync();
            var organization = await CreateOrganizationAsync();
            var settings = Get<ISettingService>();

            Setting[] Smtp(string password) => new[]
            {
                new Setting { Key = "Email.Smtp.Host", Value = "smtp.test" },
                new Setting { Key = "Email.Smtp.Port", Value = "25" },
                new Setting { Key = "Email.Smtp.UserName", Value = "mailer" },
                new Setting { Key = "Email.Smtp.FromEmail", Value = "id@example.com" },
                new Setting { Key = "Email.Smtp.Password", Value = password }
            };

            await settings.CreateOrUpdateSettingsAsync(Smtp("secret"), organization.GlobalId);
            await settings.CreateOrUpdateSettingsAsync(Smtp(""), organization.GlobalId);
            await Assert.ThrowsAsync<ArgumentException>(() => settings.CreateOrUpdateSettingsAsync(Smtp("x").Take(2), organization.GlobalId));

            Assert.Equal($"protected[{organization.Id}]:secret", (await settings.GetAsync("Email.Smtp.Password", organization.Id)).Value);
            Assert.Equal("smtp.test", (await settings.GetAsync("Email.Smtp.Host", organization.Id)).Value);
        }

        [Fact]
        public async Task InvalidSettingValuesAreRejected()
        {
            var db = Get<ApplicationDbContext>();
            db.Partitions.Add(new Partition { GlobalId = Guid.NewGuid(), Type = PartitionType.Host });
            await db.SaveChangesAsync();
            var organization = await CreateOrganizationAsync();

            await Assert.ThrowsAsync<ArgumentException>(() => Get<ISettingService>().CreateOrUpdateSettingsAsync(
                new[] { new Setting { Key = "Auth.CookieExpireMinutes", Value = "soon" } }, organization.GlobalId));
        }

        /// <summary>
        /// Plays the data protection of the web program: marks a value with its partition.
        /// </summary>
        private sealed class PartitionProtection : IUiPathDataProtectionProvider
        {
            public Task<IUiPathDataProtector> CreateProtectorAsync(int partitionId) => Task.FromResult<IUiPathDataProtector>(new Protector(partitionId));

            private sealed class Protector : IUiPathDataProtector
            {
                private readonly int _partitionId;

                public Protector(int partitionId) => _partitionId = partitionId;

                public string Protect(string plainText) => $"protected[{_partitionId}]:{plainText}";

                public string Unprotect(string encryptedText) => encryptedText.Substring(encryptedText.IndexOf(':') + 1);
            }
        }

        /// <summary>
        /// Plays the location service: names each organization id it is sent.
        /// </summary>
        private sealed class LocationService : HttpMessageHandler
        {
            public string LastRequestUri { get; private set; }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                LastRequestUri = request.RequestUri.ToString();
                var ids = JsonConvert.DeserializeObject<Guid[]>(await request.Content.ReadAsStringAsync(cancellationToken));
                var body = new JObject(ids.Select(id => new JProperty(id.ToString(), new JObject(
                    new JProperty("id", id.ToString()), new JProperty("normalizedName", "org-" + id)))));
                return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(body.ToString()) };
            }
        }
    }
}
