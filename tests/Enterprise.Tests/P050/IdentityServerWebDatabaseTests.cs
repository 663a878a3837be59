using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using IdentityServer4.EntityFramework.DbContexts;
using IdentityServer4.EntityFramework.StandIn;
using IdentityServer4.Models;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Newtonsoft.Json.Linq;
using UiPath.IdentityServer.Common;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using Xunit;

namespace Enterprise.Tests.P050
{
    /// <summary>
    /// The program as its start command joins it, with its three contexts given SQLite in memory
    /// instead of SQL Server and the data of its own development seeder.
    /// </summary>
    [Collection("P050 program")]
    public class IdentityServerWebDatabaseTests : IAsyncLifetime
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "p050db-" + Guid.NewGuid().ToString("N"));
        private readonly SqliteConnection _application = new SqliteConnection("DataSource=:memory:");
        private readonly SqliteConnection _configuration = new SqliteConnection("DataSource=:memory:");
        private readonly SqliteConnection _grants = new SqliteConnection("DataSource=:memory:");
        private IWebHost _host;
        private HttpClient _client;

        private static void UseSqlite<TContext>(IServiceCollection services, SqliteConnection connection) where TContext : DbContext
        {
            services.RemoveAll<DbContextOptions<TContext>>();
            services.RemoveAll<IDbContextOptionsConfiguration<TContext>>();
            services.AddDbContext<TContext>(o => o.UseSqlite(connection));
        }

        public async Task InitializeAsync()
        {
            _application.Open();
            _configuration.Open();
            _grants.Open();
            // The program's API checks bearer tokens against its own address, so the port is known before the start.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var address = "http://127.0.0.1:" + ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            Directory.CreateDirectory(_folder);
            _host = IdentityServerWebProgramTests.HostBuilder(_folder, address, address).Builder
                .ConfigureTestServices(services =>
                {
                    UseSqlite<ApplicationDbContext>(services, _application);
                    UseSqlite<IdentityServerConfigurationDbContext>(services, _configuration);
                    UseSqlite<PersistedGrantDbContext>(services, _grants);
                })
                .Build();

            using (var scope = _host.Services.CreateScope())
            {
                scope.ServiceProvider.GetRequiredService<ApplicationDbContext>().Database.EnsureCreated();
                scope.ServiceProvider.GetRequiredService<IdentityServerConfigurationDbContext>().Database.EnsureCreated();
                scope.ServiceProvider.GetRequiredService<PersistedGrantDbContext>().Database.EnsureCreated();
                Seed(scope.ServiceProvider);
            }

            await _host.StartAsync();
            _client = new HttpClient { BaseAddress = new Uri(_host.ServerFeatures.Get<IServerAddressesFeature>().Addresses.First()) };
        }

        /// <summary>
        /// The host and "default" tenants, an exclusive Google sign-in of the host partition, the
        /// program's identity and API resources, and a client that manages clients.
        /// </summary>
        private static void Seed(IServiceProvider services)
        {
            var application = services.GetRequiredService<ApplicationDbContext>();
            Partition host = null;
            foreach (var (name, type) in new[] { ("host", PartitionType.Host), ("default", PartitionType.Tenant) })
            {
                var partition = new Partition { Type = type, Status = PartitionStatus.Active, GlobalId = Guid.NewGuid() };
                host ??= partition;
                application.Tenants.Add(new Tenant
                {
                    Name = name, NormalizedName = name.ToUpperInvariant(), EnableBasicAuth = true,
                    GlobalId = partition.GlobalId, IsActive = true, Partition = partition
                });
            }

            application.ExternalIdentityProviders.Add(new ExternalIdentityProvider
            {
                Partition = host, DisplayName = "Google", AuthenticationScheme = "google", ClientId = "g", ClientSecret = "s",
                IsActive = true, IsExclusive = true
            });
            application.SaveChanges();

            var configuration = services.GetRequiredService<IdentityServerConfigurationDbContext>();
            configuration.IdentityResources.AddRange(IdentityServerResources.GetIdentityResources().Select(r => r.ToEntity()));
            configuration.ApiResources.AddRange(IdentityServerResources.GetApiResources().Select(r => r.ToEntity()));
            configuration.Clients.Add(new Client
            {
                ClientId = "manager", ClientSecrets = { new Secret("manager-secret".Sha256()) },
                AllowedGrantTypes = GrantTypes.ClientCredentials, AllowedScopes = { "IdentityServerApi", "IdentityServerClientManagement" }
            }.ToEntity());
            configuration.Clients.Add(new Client
            {
                ClientId = "tenants", ClientSecrets = { new Secret("tenants-secret".Sha256()) },
                AllowedGrantTypes = GrantTypes.ClientCredentials, AllowedScopes = { "IdentityServerApi", "TenantAuthorizationFullAccess" }
            }.ToEntity());
            configuration.SaveChanges();
        }

        private Task<HttpResponseMessage> RequestTokenAsync(string secret, string client = "manager", string scope = "IdentityServerClientManagement") =>
            _client.PostAsync("/identity/connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["grant_type"] = "client_credentials", ["client_id"] = client, ["client_secret"] = secret,
                ["scope"] = "IdentityServerApi " + scope
            }));

        public async Task DisposeAsync()
        {
            _client?.Dispose();
            if (_host != null)
            {
                await _host.StopAsync();
                _host.Dispose();
            }

            _application.Dispose();
            _configuration.Dispose();
            _grants.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task LoginPageSettings_ListTheHostProviders_AndAnExclusiveOneTurnsBasicSignInOff()
        {
            var login = JObject.Parse(await _client.GetStringAsync("/identity/api/Account/Login?returnUrl=%2F"));

            var provider = Assert.Single((JArray)login["externalIdentityProviders"]);
            Assert.Equal("google", (string)provider["authenticationScheme"]);
            Assert.False((bool)login["enableBasicAuth"]);
        }

        [Fact]
        public async Task Discovery_ListsTheStoredScopes()
        {
            var discovery = JObject.Parse(await _client.GetStringAsync("/identity/.well-known/openid-configuration"));

            var scopes = discovery["scopes_supported"].Values<string>().ToList();
            Assert.Contains("tenant", scopes);
            Assert.Contains("IdentityServerClientManagement", scopes);
        }

        [Fact]
        public async Task StoredClientsToken_CreatesAClient_ThatTheApiReturns()
        {
            var token = await RequestTokenAsync("manager-secret");
            Assert.Equal(System.Net.HttpStatusCode.OK, token.StatusCode);
            _client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(
                "Bearer", (string)JObject.Parse(await token.Content.ReadAsStringAsync())["access_token"]);

            var created = await _client.PostAsync("/identity/api/Client", new StringContent(
                "{\"clientId\":\"Robot-Two\",\"clientSecrets\":[\"s\"],\"allowedGrantTypes\":[\"client_credentials\"],\"allowedScopes\":[\"Robot\"]}",
                System.Text.Encoding.UTF8, "application/json"));
            Assert.Equal(System.Net.HttpStatusCode.Created, created.StatusCode);

            var client = JObject.Parse(await _client.GetStringAsync("/identity/api/Client/robot-two"));
            Assert.Equal("robot-two", (string)client["clientId"]);
            Assert.Equal(new[] { "Robot" }, client["allowedScopes"].Values<string>());
            Assert.Equal(new[] { "client_credentials" }, client["allowedGrantTypes"].Values<string>());
        }

        [Fact]
        public async Task CreatedGroup_IsAnsweredWithItsAddress_WhereTheApiReturnsIt()
        {
            var token = await RequestTokenAsync("tenants-secret", "tenants", "TenantAuthorizationFullAccess");
            _client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(
                "Bearer", (string)JObject.Parse(await token.Content.ReadAsStringAsync())["access_token"]);
            Guid partition;
            using (var scope = _host.Services.CreateScope())
            {
                partition = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>().Tenants.Single(t => t.Name == "default").GlobalId;
            }

            var created = await _client.PostAsync("/identity/api/Group", new StringContent(
                $"{{\"partitionGlobalId\":\"{partition}\",\"id\":\"{Guid.NewGuid()}\",\"name\":\"Analysts\"}}", System.Text.Encoding.UTF8, "application/json"));
            Assert.Equal(System.Net.HttpStatusCode.Created, created.StatusCode);

            var group = JObject.Parse(await _client.GetStringAsync(created.Headers.Location));
            Assert.Equal("Analysts", (string)group["name"]);
        }

        [Fact]
        public async Task Token_WithAWrongSecret_IsAnInvalidClient()
        {
            var token = await RequestTokenAsync("wrong");

            Assert.Equal(System.Net.HttpStatusCode.BadRequest, token.StatusCode);
            Assert.Equal(IdentityModel.OidcConstants.TokenErrors.InvalidClient, (string)JObject.Parse(await token.Content.ReadAsStringAsync())["error"]);
        }

        [Fact]
        public async Task PasswordReset_AnswersAlikeForUnknownUsers()
        {
            var forgot = await _client.PostAsync("/identity/api/Account/ForgotPassword",
                new StringContent("{\"usernameOrEmail\":\"nobody\",\"tenant\":\"default\"}", System.Text.Encoding.UTF8, "application/json"));
            Assert.Equal(System.Net.HttpStatusCode.OK, forgot.StatusCode);

            var reset = await _client.PostAsync("/identity/api/Account/ResetPassword",
                new StringContent($"{{\"userId\":\"{Guid.NewGuid()}\",\"code\":\"x\",\"password\":\"Secret1!\"}}", System.Text.Encoding.UTF8, "application/json"));
            Assert.Equal(System.Net.HttpStatusCode.OK, reset.StatusCode);

            var missingCode = await _client.PostAsync("/identity/api/Account/ResetPassword",
                new StringContent($"{{\"userId\":\"{Guid.NewGuid()}\"}}", System.Text.Encoding.UTF8, "application/json"));
            Assert.Equal(System.Net.HttpStatusCode.BadRequest, missingCode.StatusCode);
        }

        [Fact]
        public async Task LoginAttempts_AreAnsweredOnlyToACallerAllowedOnTheUsersPartition()
        {
            var user = new ApplicationUser { Id = Guid.NewGuid(), UserName = "ann", NormalizedUserName = "ANN", Name = "Ann", IsActive = true };
            using (var scope = _host.Services.CreateScope())
            {
                var application = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();
                user.MasterPartitionId = application.Tenants.Single(t => t.Name == "default").PartitionId;
                application.Users.Add(user);
                application.SaveChanges();
            }

            foreach (var (client, scope, expected) in new[]
            {
                ("manager", "IdentityServerClientManagement", System.Net.HttpStatusCode.Unauthorized),
                ("tenants", "TenantAuthorizationFullAccess", System.Net.HttpStatusCode.OK)
            })
            {
                var token = await RequestTokenAsync(client + "-secret", client, scope);
                _client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(
                    "Bearer", (string)JObject.Parse(await token.Content.ReadAsStringAsync())["access_token"]);

                Assert.Equal(expected, (await _client.GetAsync($"/identity/api/User/{user.Id}/loginAttempts")).StatusCode);
            }
        }
    }
}
