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
using HashExtensions = IdentityServer4.Models.HashExtensions;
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

        [Fact]
        public async Task ClientsSeeder_CreatesResourcesAndClients_AndOnARerunOnlyAddsNewAddresses()
        {
            var first = await SeedAsync("https://orch.example/");

            using (var db = Db())
            {
                Assert.Equal(IdentityServerResources.GetIdentityResources().Count(), db.IdentityResources.Count());
                Assert.Equal(IdentityServerResources.GetApiResources().Count(), db.ApiResources.Count());
                Assert.Equal(7, db.Clients.Count());
                var s2s = db.Clients.Include(c => c.ClientSecrets).Single(c => c.ClientName == "Orchestrator.S2S");
                Assert.Equal(first.OrchestratorS2SClient.ClientId, s2s.ClientId);
                Assert.Equal(HashExtensions.Sha256(first.OrchestratorS2SClient.ClientSecret), Assert.Single(s2s.ClientSecrets).Value);
                var ropc = db.Clients.Include(c => c.ClientSecrets).Single(c => c.ClientName == "Orchestrator.Ropc");
                Assert.Equal(HashExtensions.Sha256(first.OrchestratorRopcClient.ClientSecret), Assert.Single(ropc.ClientSecrets).Value);
            }

            var second = await SeedAsync("https://new.example/");

            Assert.Null(second.MasterClient);
            Assert.Null(second.OrchestratorS2SClient);
            Assert.Null(second.OrchestratorPKCEOpenIdClient);
            Assert.Null(second.OrchestratorRopcClient);
            using (var db = Db())
            {
                Assert.Equal(7, db.Clients.Count());
                var openId = db.Clients.Include(c => c.RedirectUris).Single(c => c.ClientName == "Orchestrator.PKCEOpenId");
                var uris = openId.RedirectUris.Select(u => u.RedirectUri).ToList();
                Assert.Contains("https://orch.example/oidc/login", uris);
                Assert.Contains("https://new.example/oidc/login", uris);
                Assert.Contains("http://localhost/oidc/login", uris);
                Assert.Equal(uris.Count, uris.Distinct().Count());
            }
        }

        [Fact]
        public async Task ClientsSeeder_ExistingS2SClient_ItsSecretsAlsoOpenTheNewRopcClient()
        {
            using (var db = Db())
            {
                db.Clients.Add(new Client
                {
                    ClientId = "old-s2s",
                    ClientName = "Orchestrator.S2S",
                    ClientSecrets = new List<ClientSecret> { new ClientSecret { Value = "old-hash", Type = "SharedSecret" } },
                });
                db.SaveChanges();
            }

            var config = await SeedAsync("https://orch.example/");

            Assert.Null(config.OrchestratorS2SClient);
            using var check = Db();
            var ropc = check.Clients.Include(c => c.ClientSecrets).Single(c => c.ClientName == "Orchestrator.Ropc");
            Assert.Equal(
                new[] { "old-hash", HashExtensions.Sha256(config.OrchestratorRopcClient.ClientSecret) }.OrderBy(v => v),
                ropc.ClientSecrets.Select(s => s.Value).OrderBy(v => v));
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
