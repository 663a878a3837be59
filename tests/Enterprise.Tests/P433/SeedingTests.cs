using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DataMigrator.Cli.Database;
using DataMigrator.Cli.Seeders;
using DataMigrator.Cli.Utils;
using IdentityServer4.EntityFramework.Entities;
using IdentityServer4.EntityFramework.Options;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.SqlServer.Infrastructure.Internal;
using UiPath.IdentityServer.Common;
using UiPath.IdentityServer.Infrastructure.Data;
using Xunit;

namespace Enterprise.Tests.P433
{
    /// <summary>
    /// Seeding of the identity service's resources and the orchestrator's clients (SQLite in
    /// memory), the client settings they come from, the seed secrets file and the SQL Server
    /// options the tool builds.
    /// </summary>
    public class SeedingTests : IDisposable
    {
        private readonly SqliteConnection _connection = new SqliteConnection("DataSource=:memory:");

        public SeedingTests()
        {
            _connection.Open();
            using var db = Db();
            db.Database.EnsureCreated();
        }

        public void Dispose() => _connection.Dispose();

        private IdentityServerConfigurationDbContext Db() =>
            new IdentityServerConfigurationDbContext(
                new DbContextOptionsBuilder<IdentityServerConfigurationDbContext>().UseSqlite(_connection).Options,
                new ConfigurationStoreOptions());

        private async Task<OrchestratorClientsConfig> SeedAsync(string orchestratorUri)
        {
            using var db = Db();
            return await new ClientsSeeder(orchestratorUri, 80, 443, db, Serilog.Core.Logger.None).SeedClientsAsync();
        }

        /// <summary>
        /// An empty database: the first run adds every resource and client, mapped to entities with
        /// their settings, and returns the new clients' ids and secrets (stored only hashed).
        /// </summary>
        [Fact]
        public async Task ClientsSeeder_FirstRun_AddsTheResourcesAndClientsWithTheirSettings()
        {
            var config = await SeedAsync("https://orch.example/");

            using var db = Db();
            var tenant = db.IdentityResources.Include(r => r.UserClaims).Single(r => r.Name == "tenant");
            Assert.True(tenant.Required);
            Assert.Equal("prt_id", Assert.Single(tenant.UserClaims).Type);
            Assert.Equal(4, db.IdentityResources.Count());
            var api = db.ApiResources.Include(r => r.Scopes).Include(r => r.UserClaims).Single(r => r.Name == "IdentityServerApi");
            Assert.Equal("IdentityServerApi", Assert.Single(api.Scopes).Name);
            Assert.Equal("prt_id", Assert.Single(api.UserClaims).Type);
            Assert.Equal(IdentityServerResources.GetApiResources().Count(), db.ApiResources.Count());
            var clients = db.Clients.Include(c => c.ClientSecrets).Include(c => c.AllowedGrantTypes).Include(c => c.AllowedScopes)
                .Include(c => c.RedirectUris).Include(c => c.Properties).ToDictionary(c => c.ClientName);
            Assert.Equal(7, clients.Count);
            var master = clients["IdentityMasterClient"];
            Assert.Equal(config.MasterClient.ClientId, master.ClientId);
            Assert.Equal(IdentityServer4.Models.HashExtensions.Sha256(config.MasterClient.ClientSecret), Assert.Single(master.ClientSecrets).Value);
            Assert.Equal("client_credentials", Assert.Single(master.AllowedGrantTypes).GrantType);
            var orchestrator = clients["Orchestrator.PKCEOpenId"];
            Assert.Contains("https://orch.example/oidc/login", orchestrator.RedirectUris.Select(u => u.RedirectUri));
            Assert.Equal("True", Assert.Single(orchestrator.Properties, p => p.Key == "SupportsWindowsGroups").Value);
            var robot = clients["Robot.OpenId"];
            Assert.Equal(7200, robot.AccessTokenLifetime);
            Assert.True(robot.RequirePkce);
            Assert.False(robot.RequireClientSecret);
            Assert.Equal((int)IdentityServer4.Models.TokenExpiration.Sliding, robot.RefreshTokenExpiration);
            var ropcSecrets = clients["Orchestrator.Ropc"].ClientSecrets.Select(s => s.Value).ToList();
            Assert.Equal(new[] { IdentityServer4.Models.HashExtensions.Sha256(config.OrchestratorRopcClient.ClientSecret) }, ropcSecrets);
        }

        /// <summary>
        /// A database that holds every resource and client already: the rerun adds no client (so
        /// none is mapped to an entity) and only merges missing addresses and scopes.
        /// </summary>
        [Fact]
        public async Task ClientsSeeder_Rerun_KeepsTheClients_AndAddsOnlyMissingAddressesAndScopes()
        {
            using (var db = Db())
            {
                db.IdentityResources.AddRange(IdentityServerResources.GetIdentityResources().Select(r => new IdentityResource { Name = r.Name }));
                db.ApiResources.AddRange(IdentityServerResources.GetApiResources().Select(r => new ApiResource { Name = r.Name }));
                db.Clients.AddRange(
                    new Client { ClientId = "master", ClientName = "IdentityMasterClient" },
                    new Client
                    {
                        ClientId = "orchestrator",
                        ClientName = "Orchestrator.PKCEOpenId",
                        RedirectUris = new List<ClientRedirectUri> { new ClientRedirectUri { RedirectUri = "https://orch.example/oidc/login" } },
                    },
                    new Client { ClientId = "s2s", ClientName = "Orchestrator.S2S" },
                    new Client
                    {
                        ClientId = IdentityServerResources.WellKnownClientIds.RobotS2S.ToString(),
                        ClientName = "Robot.S2S",
                        AllowedScopes = new List<ClientScope> { new ClientScope { Scope = "Robot" } },
                    },
                    new Client { ClientId = IdentityServerResources.WellKnownClientIds.RobotOpenId.ToString(), ClientName = "Robot.OpenId" },
                    new Client { ClientId = IdentityServerResources.WellKnownClientIds.MobileOpenId.ToString(), ClientName = "Orchestrator.Mobile.OpenId" },
                    new Client { ClientId = IdentityServerResources.WellKnownClientIds.OrchestratorRopc.ToString(), ClientName = "Orchestrator.Ropc" });
                db.SaveChanges();
            }

            var config = await SeedAsync("https://orch.example/");

            Assert.Null(config.MasterClient);
            Assert.Null(config.OrchestratorS2SClient);
            Assert.Null(config.OrchestratorPKCEOpenIdClient);
            Assert.Null(config.OrchestratorRopcClient);
            using var check = Db();
            Assert.Equal(7, check.Clients.Count());
            var clients = check.Clients.Include(c => c.RedirectUris).Include(c => c.PostLogoutRedirectUris).Include(c => c.AllowedScopes).ToDictionary(c => c.ClientName);
            var uris = clients["Orchestrator.PKCEOpenId"].RedirectUris.Select(u => u.RedirectUri).ToList();
            Assert.Single(uris, "https://orch.example/oidc/login");
            Assert.Contains("http://localhost/oidc/login", uris);
            Assert.Contains("https://orch.example/account/login", clients["Orchestrator.PKCEOpenId"].PostLogoutRedirectUris.Select(u => u.PostLogoutRedirectUri));
            Assert.Equal(new[] { "AiFabric", "DataService", "Orchestrator", "Robot" }, clients["Robot.S2S"].AllowedScopes.Select(x => x.Scope).OrderBy(x => x));
            Assert.Contains("OrchestratorApiUserAccess", clients["Robot.OpenId"].AllowedScopes.Select(x => x.Scope));
            Assert.Empty(clients["Orchestrator.Mobile.OpenId"].AllowedScopes);
        }

        [Fact]
        public void ClientsConfig_TakesIdsAndSecretsFromTheEnvironment_ElseGeneratesThem()
        {
            Environment.SetEnvironmentVariable("IS_CLIENTS_MasterClient_ClientId", "fixed-master");
            Environment.SetEnvironmentVariable("IS_CLIENTS_OrchestratorS2SClient_ClientSecret", " ");
            try
            {
                var config = OrchestratorClientsConfigFactory.Create("https://orch.example/", new[] { "http://host:80/" });

                Assert.Equal("fixed-master", config.MasterClient.ClientId);
                Assert.Equal(40, config.OrchestratorS2SClient.ClientSecret.Length);
                Assert.True(Guid.TryParse(config.OrchestratorS2SClient.ClientId, out _));
                Assert.Equal("https://orch.example/oidc/login", config.OrchestratorPKCEOpenIdClient.RedirectUri);
                Assert.Equal(new[] { "http://host:80/oidc/login" }, config.OrchestratorPKCEOpenIdClient.LocalRedirectUris);
                Assert.Equal("https://orch.example/swagger/oauth2-redirect.html", config.OrchestratorSwaggerClient.RedirectUri);
                Assert.Null(config.OrchestratorPKCEOpenIdClient.ClientSecret);
            }
            finally
            {
                Environment.SetEnvironmentVariable("IS_CLIENTS_MasterClient_ClientId", null);
                Environment.SetEnvironmentVariable("IS_CLIENTS_OrchestratorS2SClient_ClientSecret", null);
            }
        }

        [Fact]
        public async Task SeedSecrets_RoundTripThroughTheFile_AndABadFileIsAnArgumentError()
        {
            var file = Path.Combine(Path.GetTempPath(), $"p433-{Guid.NewGuid():N}.json");
            try
            {
                await SeedSecretsSerializer.WriteAsync(file, new SeedSecrets
                {
                    IdentitySecrets = new IdentitySecrets { EncryptionKey = "key" },
                    OrchestratorClientsConfig = new OrchestratorClientsConfig { MasterClient = new ClientModel { ClientName = "m" } },
                });

                var read = await SeedSecretsSerializer.ReadAsync(file);
                Assert.Equal("key", read.IdentitySecrets.EncryptionKey);
                Assert.Equal("m", read.OrchestratorClientsConfig.MasterClient.ClientName);

                File.WriteAllText(file, "{ not json");
                var malformed = await Assert.ThrowsAsync<ArgumentException>(() => SeedSecretsSerializer.ReadAsync(file));
                Assert.NotNull(malformed.InnerException);
            }
            finally
            {
                File.Delete(file);
            }

            await Assert.ThrowsAsync<ArgumentException>(() => SeedSecretsSerializer.ReadAsync(file));
        }

        [Fact]
        public void DbContextOptions_SqlServerWithMigrationsHistoryAndTimeoutInMinutes()
        {
            var options = DbContextUtils.GetOptions<IdentityServerConfigurationDbContext>("Server=db;Database=identity", "Migrations", 2)
                .FindExtension<SqlServerOptionsExtension>();

            Assert.Equal("Server=db;Database=identity", options.ConnectionString);
            Assert.Equal(120, options.CommandTimeout);
            Assert.Equal("Migrations", options.MigrationsAssembly);
            Assert.Equal("__EFMigrationsHistory_Configuration", options.MigrationsHistoryTableName);
            Assert.Equal("identity", options.MigrationsHistoryTableSchema);
            Assert.Null(DbContextUtils.GetOptions<ApplicationDbContext>("Server=db").FindExtension<SqlServerOptionsExtension>().CommandTimeout);
            Assert.NotNull(DbContextUtils.GetKmsDbContextOptions("Server=db").FindExtension<SqlServerOptionsExtension>());
        }
    }
}
