using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DataMigrator.Orchestrator.Models;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.SqlServer.Infrastructure.Internal;
using Microsoft.Extensions.Logging.Abstractions;
using OrganizationMigrationApp.Orchestrator;
using OrganizationMigrationApp.Orchestrator.Migrators;
using UiPath.DataOperations.Core.Entities;
using UiPath.DataOperations.Core.Model;
using UiPath.DataOperations.Core.Model.Tvps;
using UiPath.DataOperations.EntityFrameworkCore.Entities;
using UiPath.IdentityServer.PartitionMerge.Entities;
using UiPath.Platform.DatabaseOperations.Core.Transactions;
using UiPath.Platform.Logging.Abstractions;
using Xunit;

namespace Enterprise.Tests.P012
{
    /// <summary>
    /// The merge opens its own SQL Server context from the connection string, so it can't run here;
    /// its steps (MigrateAsync, which the merge runs in its transaction) run on the same context type
    /// with SQLite in-memory options, and the operation context the merge builds for it.
    /// </summary>
    public class OrchestratorPartitionMigratorTests : IDisposable
    {
        private static readonly Guid SourceOrganization = Guid.NewGuid();
        private static readonly Guid TargetOrganization = Guid.NewGuid();
        private readonly SqliteConnection _connection = new SqliteConnection("DataSource=:memory:");
        private readonly OrchestratorDbContext _context;

        public OrchestratorPartitionMigratorTests()
        {
            _connection.Open();
            _context = new OrchestratorDbContext(new DbContextOptionsBuilder<OrchestratorDbContext>().UseSqlite(_connection).Options);
            _context.Database.EnsureCreated();
        }

        public void Dispose()
        {
            _context.Dispose();
            _connection.Dispose();
        }

        private Task MigrateAsync(Tenants sourceTenant, MergeResultDto mergeResult)
        {
            var migrator = new OrchestratorPartitionMigrator(new UiPathLogger<OrchestratorPartitionMigrator>(NullLoggerFactory.Instance));
            var dbMetadata = new DbMetadata("Data Source=:memory:", "Default", "dbo", Array.Empty<IKeyTvpDbObject>(), Array.Empty<ICollectionTvpDbObject>());
            var operationContext = new EFEntityOperationContextProvider(new EntitySchemaProvider(),
                new DefaultUnitOfWorkExecutionStrategy(new UnitOfWorkProvider(SqliteFactory.Instance, () => new DbTransactionStrategy())),
                new[] { dbMetadata }).Get(_context);
            var method = typeof(OrchestratorPartitionMigrator).GetMethod("MigrateAsync", BindingFlags.NonPublic | BindingFlags.Instance);
            return (Task)method.Invoke(migrator, new object[] { _context, operationContext, sourceTenant, TargetOrganization, mergeResult, CancellationToken.None });
        }

        [Fact]
        public async Task Merge_moves_the_tenant_to_the_target_organization_and_rewrites_its_users_keys_logins_and_names()
        {
            var oldKey = Guid.NewGuid();
            var newKey = Guid.NewGuid();
            var source = new Tenants { Key = SourceOrganization.ToString(), AccountId = SourceOrganization.ToString() };
            var other = new Tenants { Key = Guid.NewGuid().ToString(), AccountId = Guid.NewGuid().ToString() };
            _context.Tenants.AddRange(source, other);
            await _context.SaveChangesAsync();
            _context.Users.AddRange(
                new Users { TenantId = source.Id, Key = oldKey, UserName = "ada", NormalizedUserName = "ADA", Name = "Ada" },
                new Users { TenantId = other.Id, Key = oldKey, UserName = "ada", NormalizedUserName = "ADA", Name = "Ada" });
            _context.UserLogins.AddRange(
                new UserLogins { TenantId = source.Id, ProviderKey = oldKey.ToString() },
                new UserLogins { TenantId = other.Id, ProviderKey = oldKey.ToString() });
            await _context.SaveChangesAsync();
            _context.ChangeTracker.Clear();
            var sourceTenant = await _context.Tenants.AsNoTracking().SingleAsync(t => t.Key == SourceOrganization.ToString());

            // The names are keyed by the user's new key: the accounts are renamed after the keys moved.
            await MigrateAsync(sourceTenant, new MergeResultDto
            {
                SourceUserIdToTargetUserIdDict = new Dictionary<Guid, Guid> { [oldKey] = newKey },
                UsernameUpdateDict = new Dictionary<string, UsernameUpdateDto>
                {
                    [newKey.ToString()] = new UsernameUpdateDto { UserName = "ada_1", NormalizedUserName = "ADA_1", Name = "Ada (merged)" },
                },
            });

            _context.ChangeTracker.Clear();
            Assert.Equal(TargetOrganization.ToString(), (await _context.Tenants.SingleAsync(t => t.Id == source.Id)).AccountId);
            var moved = await _context.Users.SingleAsync(u => u.TenantId == source.Id);
            Assert.Equal((newKey, "ada_1", "ADA_1", "Ada (merged)"), (moved.Key, moved.UserName, moved.NormalizedUserName, moved.Name));
            Assert.Equal(newKey.ToString(), (await _context.UserLogins.SingleAsync(l => l.TenantId == source.Id)).ProviderKey);
            // Another tenant's rows with the same keys stay as they were.
            var untouched = await _context.Users.SingleAsync(u => u.TenantId == other.Id);
            Assert.Equal((oldKey, "ada"), (untouched.Key, untouched.UserName));
            Assert.Equal(oldKey.ToString(), (await _context.UserLogins.SingleAsync(l => l.TenantId == other.Id)).ProviderKey);
            Assert.Equal(other.AccountId, (await _context.Tenants.SingleAsync(t => t.Id == other.Id)).AccountId);
        }

        [Fact]
        public async Task Merge_stops_before_renaming_when_a_name_is_keyed_by_something_other_than_a_user_key()
        {
            var source = new Tenants { Key = SourceOrganization.ToString(), AccountId = SourceOrganization.ToString() };
            _context.Tenants.Add(source);
            await _context.SaveChangesAsync();
            _context.Users.Add(new Users { TenantId = source.Id, Key = Guid.NewGuid(), UserName = "ada", NormalizedUserName = "ADA", Name = "Ada" });
            await _context.SaveChangesAsync();
            _context.ChangeTracker.Clear();

            await Assert.ThrowsAsync<FormatException>(() => MigrateAsync(source, new MergeResultDto
            {
                SourceUserIdToTargetUserIdDict = new Dictionary<Guid, Guid>(),
                UsernameUpdateDict = new Dictionary<string, UsernameUpdateDto> { ["robot-7"] = new UsernameUpdateDto { UserName = "robot" } },
            }));

            _context.ChangeTracker.Clear();
            Assert.Equal("ada", (await _context.Users.SingleAsync()).UserName);
        }

        [Fact]
        public void The_orchestrator_context_is_opened_on_sql_server_with_level_120_retries_and_its_own_migrations()
        {
            using var context = OrchestratorDbContextHelper.BuildAndGet("Server=sql.local;Database=Orchestrator");

            var sqlServer = context.GetService<IDbContextOptions>().FindExtension<SqlServerOptionsExtension>();
            Assert.Equal(120, sqlServer.SqlServerCompatibilityLevel);
            Assert.Equal(typeof(OrchestratorDbContext).Assembly.GetName().Name, sqlServer.MigrationsAssembly);
            Assert.True(context.Database.CreateExecutionStrategy().RetriesOnFailure);
        }
    }
}
