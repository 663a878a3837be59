using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Enterprise.Tests.P007;
using Infrastructure.Data.Entities;
using IdentityServer4.Models;
using IdentityServer4.Validation;
using Microsoft.AspNetCore.Identity;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.MultiTenant;
using UiPath.IdentityServer.Application.Services;
using IdentityServer4.Events;
using IdentityServer4.Services;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using System.Collections.Specialized;
using UiPath.IdentityServer.MultiTenant.Identity;
using UiPath.IdentityServer.Web.Application.Services;
using UiPath.IdentityServer.Web.Application.Services.Interfaces;
using UiPath.IdentityServer.Web.Application.Services.UserMapping;
using UiPath.IdentityServer.Infrastructure.Repositories;
using UiPath.IdentityServer.Web.Services;
using UiPath.IdentityServer.Web.Services.IdentityServer;
using UiPath.IdentityServer.Web.Services.UserMapping;
using UiPath.IdentityServer.Web.Services.WindowsTempLogin;
using UiPath.IdentityServer.Application.Settings;
using System.IdentityModel.Tokens.Jwt;
using Xunit;

namespace Enterprise.Tests.P191
{
    /// <summary>The token interceptors, the external-user mappers over the program's own context on SQLite in memory, and the auto-provision client.</summary>
    public partial class IdentityServerWebTests : IDisposable
    {
        private readonly SqliteConnection _connection = new SqliteConnection("DataSource=:memory:");
        private readonly ApplicationDbContext _db;
        private readonly Partition _active = new Partition { GlobalId = Guid.NewGuid(), Type = PartitionType.Tenant, Status = PartitionStatus.Active };
        private readonly Partition _inactive = new Partition { GlobalId = Guid.NewGuid(), Type = PartitionType.Tenant, Status = PartitionStatus.Inactive };
        private readonly ApplicationUser _alice;
        private readonly MultiTenantUserManager _userManager;

        public IdentityServerWebTests()
        {
            _connection.Open();
            _db = new ApplicationDbContext(new DbContextOptionsBuilder<ApplicationDbContext>().UseSqlite(_connection).Options);
            _db.Database.EnsureCreated();
            _db.Partitions.AddRange(_active, _inactive);
            _db.SaveChanges();
            _alice = new ApplicationUser { UserName = "alice", NormalizedUserName = "ALICE", MasterPartitionId = _active.Id, IsActive = true, SecurityStamp = Guid.NewGuid().ToString() };
            _db.Users.Add(_alice);
            _db.UserPartitions.Add(new UserPartition { UserId = _alice.Id, PartitionId = _active.Id });
            _db.UserLogins.Add(new IdentityUserLogin<Guid> { LoginProvider = "Windows.Scheme", ProviderKey = "S-1-5-21", UserId = _alice.Id });
            _db.SaveChanges();
            _userManager = new MultiTenantUserManager(new MultiTenantUserStore(_db), Options.Create(new IdentityOptions()), new PasswordHasher<ApplicationUser>(),
                Array.Empty<IUserValidator<ApplicationUser>>(), Array.Empty<IPasswordValidator<ApplicationUser>>(), new UpperInvariantLookupNormalizer(),
                new IdentityErrorDescriber(), null, NullLogger<UserManager<ApplicationUser>>.Instance, null);
        }

        public void Dispose()
        {
            _db.Dispose();
            _connection.Dispose();
        }

        private static CustomTokenRequestValidationContext TokenRequest(string grantType, Client client, params string[] codeScopes) => new CustomTokenRequestValidationContext
        {
            Result = new TokenRequestValidationResult(new ValidatedTokenRequest
            {
                GrantType = grantType,
                Client = client,
                AuthorizationCode = codeScopes.Length == 0 ? null : new AuthorizationCode { RequestedScopes = codeScopes },
            }),
        };

        [Fact]
        public async Task ClientCredentialsInterceptor_RejectsClientsWithoutRequiredSecret()
        {
            var interceptor = new ClientCredentialsFlowTokenRequestInterceptor();
            var open = TokenRequest(GrantType.ClientCredentials, new Client { RequireClientSecret = false });
            var secret = TokenRequest(GrantType.ClientCredentials, new Client { RequireClientSecret = true });

            Assert.True(interceptor.ShouldIntercept(open));
            Assert.False(interceptor.ShouldIntercept(TokenRequest(GrantType.AuthorizationCode, new Client())));
            await interceptor.InterceptAsync(open);
            await interceptor.InterceptAsync(secret);

            Assert.True(open.Result.IsError);
            Assert.False(secret.Result.IsError);
        }

        [Fact]
        public async Task ImplicitFlowInterceptor_WidensOnlyBareOpenIdCodesToTheClientScopes()
        {
            var interceptor = new ImplicitFlowAddAllScopesTokenRequestInterceptor();
            var client = new Client { AllowedScopes = { "openid", "profile", "Orchestrator" }, AllowOfflineAccess = true };
            var bare = TokenRequest(GrantType.AuthorizationCode, client, "openid", "profile", "offline_access");

            Assert.True(interceptor.ShouldIntercept(bare));
            Assert.False(interceptor.ShouldIntercept(TokenRequest(GrantType.AuthorizationCode, client, "openid", "profile", "email")));
            await interceptor.InterceptAsync(bare);

            Assert.Equal(new[] { "openid", "profile", "Orchestrator", "offline_access" }, bare.Result.ValidatedRequest.AuthorizationCode.RequestedScopes);
        }

        [Fact]
        public void DirectoryUtils_ReadsTheDomainOfAWindowsNameAndRefusesOtherForms()
        {
            ExternalLoginInfo Login(string name) => new ExternalLoginInfo(
                new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, name) })), "Windows.Scheme", "S-1-5-21", "Windows");

            Assert.Equal("CORP", Login(" CORP \\ jdoe ").GetDomainName());
            Assert.Throws<ArgumentException>(() => Login("jdoe").GetDomainName());
            Assert.Throws<ArgumentException>(() => Login("CORP\\").GetDomainName());
        }

        [Fact]
        public async Task UsernameMapping_FindsTheUserInThePartitionFromTheFallbackClaims()
        {
            var mapper = new ExternalUserMappingByUsername(_userManager, NullLogger<ExternalUserMappingByUsername>.Instance);
            var claims = new[] { new Claim("upn", " "), new Claim(ClaimTypes.Name, "alice") };

            Assert.Equal(_alice.Id, Assert.Single(await mapper.TryMapExternalUserAsync(claims, _active, "upn")).Id);
            Assert.Equal(_alice.Id, Assert.Single(await mapper.TryMapExternalUserAsync(claims, null, "upn")).Id);
            Assert.Empty(await mapper.TryMapExternalUserAsync(claims, _inactive, "upn"));
            Assert.Empty(await mapper.TryMapExternalUserAsync(new[] { new Claim("upn", "bob") }, _active, "upn"));
        }

        [Fact]
        public async Task MappingFactory_GivesEachProviderItsMapper_AndWindowsLoginsMapThroughLinkedLogins()
        {
            var byEmail = Proxy.Of<IExternalUserMappingServiceByEmail>(_ => Task.FromResult(new[] { _alice }));
            var factory = new UserMappingFactory(_userManager, byEmail, null, null, NullLogger<UserMappingFactory>.Instance);
            var windows = new ExternalLoginInfo(new ClaimsPrincipal(new ClaimsIdentity()), "Windows.Scheme", "S-1-5-21", "Windows");

            Assert.IsType<OAuthUserMapper>(factory.GetExternalUserMappingService("google"));
            Assert.IsType<SamlUserMapper>(factory.GetExternalUserMappingService("Saml2"));
            Assert.Throws<ArgumentException>(() => factory.GetExternalUserMappingService("Google"));
            var directory = factory.GetExternalUserMappingService("Windows.Scheme");

            Assert.Equal(_alice.Id, Assert.Single(await directory.TryMapExternalUserAsync(windows, _active)).Id);
            Assert.Empty(await directory.TryMapExternalUserAsync(windows, _inactive));
            Assert.Empty(await factory.GetExternalUserMappingService("oidc").TryMapExternalUserAsync(windows, _inactive));
        }

        [Fact]
        public async Task AutoProvision_ListsTenantsAndMapsLoginsWithAClientToken()
        {
            var requests = new List<HttpRequestMessage>();
            var handler = new Handler(request =>
            {
                requests.Add(request);
                return request.RequestUri!.AbsolutePath.EndsWith("GetTenants")
                    ? new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("[{\"Name\":\"Default\",\"Key\":\"k1\"}]") }
                    : new HttpResponseMessage(HttpStatusCode.BadRequest);
            });
            var tokens = Proxy.Of<ITokenGeneratorService>(_ => Task.FromResult("token"));
            var service = new OrchestratorAutoProvisionService(new HttpClient(handler) { BaseAddress = new Uri("http://127.0.0.1/") }, tokens, NullLogger<UiPath.IdentityServer.Application.Services.UserOrgsMappingService>.Instance);

            var tenants = await service.GetTenantsAsync("CORP", "a b");
            var mapped = await service.MapLoginAsync("CORP", "a b", "Default");

            Assert.Equal("Default", Assert.Single(tenants).Name);
            Assert.Equal("?domain=CORP&identifier=a+b", requests[0].RequestUri!.Query);
            Assert.Equal("Bearer token", requests[0].Headers.Authorization!.ToString());
            Assert.False(mapped);
        }

        [Fact]
        public async Task PasswordGrant_SignsInOnlyUsersOfTheNamedTenant()
        {
            _alice.PasswordHash = new PasswordHasher<ApplicationUser>().HashPassword(_alice, "Secret1!");
            _db.SaveChanges();
            var events = new List<Event>();
            var eventService = Proxy.Of<IEventService>(call => { events.Add((Event)call.Arguments[0]); return Task.CompletedTask; });
            var tenantGlobalId = Guid.NewGuid();
            var tenants = Proxy.Of<ITenantService>(call => Task.FromResult((Guid)call.Arguments[0] == tenantGlobalId ? new Tenant { PartitionId = _active.Id } : null));
            var users = Proxy.Of<IUserService>(_ => Task.FromResult(true));
            var signIn = new MultiTenantSignInManager(_userManager, new HttpContextAccessor { HttpContext = new DefaultHttpContext() },
                new UserClaimsPrincipalFactory<ApplicationUser>(_userManager, Options.Create(new IdentityOptions())), Options.Create(new IdentityOptions()),
                NullLogger<MultiTenantSignInManager>.Instance, new AuthenticationSchemeProvider(Options.Create(new AuthenticationOptions())), null, null,
                new DefaultUserConfirmation<ApplicationUser>());
            var validator = new ResourceOwnerPasswordValidator(_userManager, NullLogger<ResourceOwnerPasswordValidator>.Instance, eventService, signIn,
                tenants, new UrlSplitterService(NullLogger<UrlSplitterService>.Instance), users, null);
            ResourceOwnerPasswordValidationContext Request(string tenant, string password) => new ResourceOwnerPasswordValidationContext
            {
                UserName = "alice",
                Password = password,
                Request = new ValidatedTokenRequest { Raw = new NameValueCollection { ["acr_values"] = "tenant:" + tenant } },
            };

            var good = Request(tenantGlobalId.ToString(), "Secret1!");
            var otherTenant = Request(Guid.NewGuid().ToString(), "Secret1!");
            var noTenant = Request("not-a-guid", "Secret1!");
            await validator.ValidateAsync(good);
            await validator.ValidateAsync(otherTenant);
            await validator.ValidateAsync(noTenant);

            Assert.False(good.Result.IsError);
            Assert.Equal(_alice.Id.ToString(), good.Result.Subject.FindFirst("sub").Value);
            Assert.True(otherTenant.Result.IsError);
            Assert.True(noTenant.Result.IsError);
            Assert.IsType<UserLoginSuccessEvent>(events[0]);
            Assert.All(events.Skip(1), e => Assert.IsType<UserLoginFailureEvent>(e));
        }

        [Fact]
        public async Task DelegationGrant_IssuesForTheTokenSubjectOnlyToTheDelegatedClient()
        {
            var validated = 0;
            var validator = Proxy.Of<ITokenValidator>(call =>
            {
                validated++;
                return Task.FromResult(new TokenValidationResult { IsError = false, Claims = new[] { new Claim("sub", _alice.Id.ToString()) } });
            });
            var grant = new AccessTokenExtensionGrant(validator, NullLogger<AccessTokenExtensionGrant>.Instance);
            var token = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(claims: new[] { new Claim("client_id", "Portal") }));
            ExtensionGrantValidationContext Request(string delegationClientId, string tokenValue) => new ExtensionGrantValidationContext
            {
                Request = new ValidatedTokenRequest
                {
                    Client = new Client { Properties = { ["DelegationClientId"] = delegationClientId } },
                    Raw = new NameValueCollection { ["token"] = tokenValue },
                },
            };

            var good = Request("portal", token);
            var otherClient = Request("robot", token);
            var missing = Request("portal", null);
            await grant.ValidateAsync(good);
            await grant.ValidateAsync(otherClient);
            await grant.ValidateAsync(missing);

            Assert.Equal(_alice.Id.ToString(), good.Result.Subject.FindFirst("sub").Value);
            Assert.Equal("invalid_grant", otherClient.Result.Error);
            Assert.Equal("invalid_grant", missing.Result.Error);
            Assert.Equal(1, validated);
        }

        [Fact]
        public async Task UserService_MapsExternalUsersInTheGivenPartition_AndRestrictsBasicAuthentication()
        {
            var partitions = Proxy.Of<IPartitionService>(call => Task.FromResult(
                call.Method.Name == nameof(IPartitionService.GetHostPartitionAsync) || (Guid)call.Arguments[0] == _active.GlobalId ? _active : null));
            var factory = new UserMappingFactory(_userManager, null, null, null, NullLogger<UserMappingFactory>.Instance);
            UserService Service(AppSettings settings) => new UserService(_userManager, NullLogger<UserService>.Instance, null, null, null, null, partitions, factory,
                null, _db, null, null, null, null, Options.Create(settings), null);
            var service = Service(new AppSettings { RestrictBasicAuthentication = true });
            var windows = new ExternalLoginInfo(new ClaimsPrincipal(new ClaimsIdentity()), "Windows.Scheme", "S-1-5-21", "Windows");

            Assert.Equal(_alice.Id, Assert.Single(await service.MapExternalUserAuthAsync(windows, _active.GlobalId)).Id);
            await Assert.ThrowsAsync<InvalidOperationException>(() => service.MapExternalUserAuthAsync(windows, Guid.NewGuid()));
            Assert.False(await service.CanUserLoginWithBasicAuthenticationAsync(_alice));
            Assert.True(await Service(new AppSettings { RestrictBasicAuthentication = true, EnableBasicAuthenticationForHostTenant = true }).CanUserLoginWithBasicAuthenticationAsync(_alice));
            Assert.True(await Service(new AppSettings()).CanUserLoginWithBasicAuthenticationAsync(_alice));
        }

        [Fact]
        public async Task ProfileService_IssuesTheStoredUsersClaims_AndCountsMissingUsersInactive()
        {
            var service = new ProfileService(_userManager, new UserClaimsPrincipalFactory<ApplicationUser>(_userManager, Options.Create(new IdentityOptions())));
            ClaimsPrincipal Subject(Guid id) => new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.NameIdentifier, id.ToString()) }));
            var profile = new ProfileDataRequestContext { Subject = Subject(_alice.Id) };
            var known = new IsActiveContext(Subject(_alice.Id), new Client(), "test");
            var gone = new IsActiveContext(Subject(Guid.NewGuid()), new Client(), "test");

            await service.GetProfileDataAsync(profile);
            await service.IsActiveAsync(known);
            await service.IsActiveAsync(gone);

            Assert.Contains(profile.IssuedClaims, c => c.Type == ClaimTypes.Name && c.Value == "alice");
            Assert.True(known.IsActive);
            Assert.False(gone.IsActive);
        }

        [Fact]
        public async Task LoadExceptionStore_KeepsTheLastSetOfProviderErrors()
        {
            var store = new ExternalIdentityProviderLoadExceptionStore(Options.Create(new AppSettings()), null);

            await store.SetProviderExceptionAsync(new Dictionary<string, string> { ["Saml2"] = "bad certificate" });
            await store.SetProviderExceptionAsync(new Dictionary<string, string> { ["oidc"] = "no authority" });

            Assert.Equal("no authority", await store.GetProvidersLoadExceptionsAsync("oidc"));
            Assert.Null(await store.GetProvidersLoadExceptionsAsync("Saml2"));
        }

        [Fact]
        public async Task BulkSoftDelete_FlagsOnlyTheUsersOfThePartitionAndDropsTheirMemberships()
        {
            var carol = new ApplicationUser { UserName = "carol", NormalizedUserName = "CAROL", MasterPartitionId = _inactive.Id, IsActive = true };
            _db.Users.Add(carol);
            _db.SaveChanges();
            var service = new UserService(_userManager, NullLogger<UserService>.Instance, null, null, null, null, null, null, null, _db, null,
                new UserPartitionService(_db, NullLogger<UserPartitionService>.Instance, new UpperInvariantLookupNormalizer()), new UserGroupStore(_db), null,
                Options.Create(new AppSettings()), null);

            await service.BulkSoftDeleteUsersAsync(new[] { _alice.Id, carol.Id }, _active.Id);

            var stored = _db.Users.IgnoreQueryFilters().AsNoTracking().ToDictionary(u => u.Id);
            Assert.True(stored[_alice.Id].IsDeleted);
            Assert.False(stored[carol.Id].IsDeleted);
            Assert.Empty(_db.UserPartitions.IgnoreQueryFilters().AsNoTracking().Where(p => p.UserId == _alice.Id));
        }

        [Fact]
        public async Task SamlMapping_UsesTheConfiguredStrategy_AndAddsUsersLinkedToTheLogin()
        {
            var other = new Partition { GlobalId = Guid.NewGuid(), Type = PartitionType.Tenant, Status = PartitionStatus.Active };
            _db.Partitions.Add(other);
            _db.SaveChanges();
            var carol = new ApplicationUser { UserName = "carol", NormalizedUserName = "CAROL", MasterPartitionId = other.Id, IsActive = true };
            _db.Users.Add(carol);
            _db.UserLogins.Add(new IdentityUserLogin<Guid> { LoginProvider = "Saml2", ProviderKey = "idp-alice", UserId = carol.Id });
            _db.SaveChanges();
            var settings = "{\"ExternalAuthUserMappingStrategy\":1,\"ExternalAuthUserIdentifierClaim\":\"uid\"}";
            var providers = Proxy.Of<IExternalIdentityProviderService>(_ => Task.FromResult(new ExternalIdentityProvider { Settings = settings }));
            var byUsername = new ExternalUserMappingByUsername(_userManager, NullLogger<ExternalUserMappingByUsername>.Instance);
            var mapper = new UserMappingFactory(_userManager, null, byUsername, providers, NullLogger<UserMappingFactory>.Instance).GetExternalUserMappingService("Saml2");
            var login = new ExternalLoginInfo(new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim("uid", "alice") })), "Saml2", "idp-alice", "SAML");

            Assert.Equal(_alice.Id, Assert.Single(await mapper.TryMapExternalUserAsync(login, _active)).Id);
            Assert.Equal(new[] { carol.Id, _alice.Id }, (await mapper.TryMapExternalUserAsync(login, null)).Select(u => u.Id));
        }

        private sealed class Handler : HttpMessageHandler
        {
            private readonly Func<HttpRequestMessage, HttpResponseMessage> _answer;

            public Handler(Func<HttpRequestMessage, HttpResponseMessage> answer) => _answer = answer;

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) => Task.FromResult(_answer(request));
        }
    }
}
