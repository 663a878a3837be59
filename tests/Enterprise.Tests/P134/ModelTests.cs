using System;
using System.Linq;
using IdentityServer4.EntityFramework.DbContexts;
using IdentityServer4.EntityFramework.Entities;
using IdentityServer4.EntityFramework.Options;
using Microsoft.AspNetCore.Identity;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using UiPath.DataMigrator.Tests;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Infrastructure.Extensions;
using Xunit;

namespace Enterprise.Tests.P134
{
    /// <summary>
    /// The rules the two contexts' models add, and the registration of the contexts.
    /// </summary>
    public class ModelTests : IDisposable
    {
        private readonly SqliteConnection _connection = new SqliteConnection("DataSource=:memory:");

        public ModelTests() => _connection.Open();

        public void Dispose() => _connection.Dispose();

        private IdentityServerConfigurationDbContext ConfigurationContext() =>
            new IdentityServerConfigurationDbContext(
                new DbContextOptionsBuilder<IdentityServerConfigurationDbContext>().UseSqlite(_connection).Options,
                new ConfigurationStoreOptions());

        private ApplicationDbContext ApplicationContext() =>
            new ApplicationDbContext(new DbContextOptionsBuilder<ApplicationDbContext>().UseSqlite(_connection).Options);

        [Fact]
        public void ConfigurationContext_RobotPropertiesExtendASecret_AndSecretValuesAreUniquePerClient()
        {
            using var db = ConfigurationContext();
            db.Database.EnsureCreated();
            var client = new Client { ClientId = "robot", ClientName = "Robot" };
            var secret = new ClientSecret { Client = client, Value = "s1", Type = "SharedSecret" };
            db.Clients.Add(client);
            db.RobotProperties.Add(new RobotProperties { ClientSecret = secret, RobotUserKey = Guid.NewGuid(), PartitionId = 1 });
            db.SaveChanges();

            Assert.Equal(secret.Id, db.RobotProperties.Single().ClientSecretId);

            db.ClientSecrets.Add(new ClientSecret { ClientId = client.Id, Value = "s1", Type = "SharedSecret" });
            Assert.Throws<DbUpdateException>(() => db.SaveChanges());
        }

        [Fact]
        public void ApplicationContext_SameExternalLoginMayMapToTwoUsers()
        {
            using var db = ApplicationContext();
            db.Database.EnsureCreated();
            var partition = new Partition { GlobalId = Guid.NewGuid() };
            db.Partitions.Add(partition);
            db.SaveChanges();
            var users = new[] { "a", "b" }.Select(n => new ApplicationUser { UserName = n, NormalizedUserName = n.ToUpper(), MasterPartitionId = partition.Id }).ToArray();
            db.Users.AddRange(users);
            db.SaveChanges();

            foreach (var user in users)
                db.UserLogins.Add(new IdentityUserLogin<Guid> { LoginProvider = "aad", ProviderKey = "same", UserId = user.Id });
            db.SaveChanges();

            Assert.Equal(2, db.UserLogins.Count());
        }

        [Fact]
        public void ApplicationContext_LoginAttemptTimesReadBackAsUtc()
        {
            using (var db = ApplicationContext())
            {
                db.Database.EnsureCreated();
                db.UserLoginAttempts.Add(new UserLoginAttempt { UserNameOrEmailAddress = "a", CreationTime = new DateTime(2024, 1, 2, 3, 4, 5) });
                db.SaveChanges();
            }

            using (var db = ApplicationContext())
            {
                var time = db.UserLoginAttempts.Single().CreationTime;
                Assert.Equal(DateTimeKind.Utc, time.Kind);
                Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5), time);
            }
        }

        [Fact]
        public void CreateTables_CreatesTheContextsTablesInAnExistingDatabase()
        {
            using var db = ApplicationContext();

            db.CreateTables();

            db.Partitions.Add(new Partition { GlobalId = Guid.NewGuid() });
            Assert.Equal(1, db.SaveChanges());
        }

        [Fact]
        public void AddDbContexts_RegistersEachContextWithItsOwnHistoryTable()
        {
            var services = new ServiceCollection().AddDbContexts("Server=localhost;Database=identity").BuildServiceProvider();

            RelationalOptionsExtension Extension<T>() where T : DbContext =>
                services.GetRequiredService<DbContextOptions<T>>().Extensions.OfType<RelationalOptionsExtension>().Single();

            Assert.Equal("__EFMigrationsHistory", Extension<ApplicationDbContext>().MigrationsHistoryTableName);
            Assert.Equal("__EFMigrationsHistory_Grant", Extension<PersistedGrantDbContext>().MigrationsHistoryTableName);
            Assert.Equal("__EFMigrationsHistory_Configuration", Extension<IdentityServerConfigurationDbContext>().MigrationsHistoryTableName);
            Assert.Equal("identity", Extension<ApplicationDbContext>().MigrationsHistoryTableSchema);
            Assert.Equal("UiPath.IdentityServer.Infrastructure", Extension<IdentityServerConfigurationDbContext>().MigrationsAssembly);
        }
    }
}
