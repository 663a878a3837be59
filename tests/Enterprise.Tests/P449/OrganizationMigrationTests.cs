using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IdentityServer4.EntityFramework.DbContexts;
using IdentityServer4.EntityFramework.Options;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Common;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.PartitionMove;
using UiPath.Platform.Logging.Abstractions;
using UiPath.Platform.Partition.Move.Sql;
using UiPath.Platform.Partition.Move.Sql.Entity;
using UiPath.Platform.Partition.Move.Sql.Interface;
using Xunit;

namespace Enterprise.Tests.P449
{
    /// <summary>
    /// Part 449: the program's start (argument checks, the error for an identity database that
    /// can't be reached) and the identity partition move it runs, on SQLite in memory.
    /// </summary>
    public class OrganizationMigrationTests : IDisposable
    {
        private const string Org1 = "1b4e28ba-2fa1-11d2-883f-0016d3cca427";
        private const string Org2 = "2b4e28ba-2fa1-11d2-883f-0016d3cca427";
        private readonly DateTime _started = DateTime.Now.AddSeconds(-1);
        private readonly Dictionary<string, SqliteConnection> _databases = new()
        {
            ["source"] = new SqliteConnection("DataSource=:memory:"),
            ["destination"] = new SqliteConnection("DataSource=:memory:"),
        };

        public OrganizationMigrationTests()
        {
            foreach (var connection in _databases.Values)
            {
                connection.Open();
            }
        }

        public void Dispose()
        {
            foreach (var connection in _databases.Values)
            {
                connection.Dispose();
            }

            foreach (var log in Directory.GetFiles(".", "identity_migration_*.log").Where(f => File.GetLastWriteTime(f) >= _started))
            {
                File.Delete(log);
            }
        }

        [Theory]
        [InlineData("migrate", Org1 + "," + Org2, Org2)]
        [InlineData("migrate", "not-a-guid", Org2)]
        [InlineData("merge", Org1, Org1)]
        [InlineData("merge", " , ", Org2)]
        public async Task Organization_lists_that_do_not_pair_up_stop_the_run_before_any_database_is_opened(string verb, string sources, string destinations)
        {
            var connection = verb == "migrate" ? "--sourceIdentityConnectionString=a --destinationConnectionString=b" : "--destinationIdentityConnectionString=b";
            var args = new[] { verb, "--sourceOrganizations", sources, "--destinationOrganizations", destinations, "--sourceOrchestratorConnectionString", "c" }
                .Concat(connection.Split(' ')).ToArray();

            Assert.Equal(-1, await OrganizationMigrationApp.Program.Main(args));
        }

        [Fact]
        public async Task A_missing_verb_option_or_an_identity_database_that_cannot_be_reached_ends_with_minus_one()
        {
            Assert.Equal(-1, await OrganizationMigrationApp.Program.Main(new[] { "merge", "--sourceOrganizations", Org1 }));
            Assert.Equal(-1, await OrganizationMigrationApp.Program.Main(new[]
            {
                "merge", "--sourceOrganizations", Org1, "--destinationOrganizations", Org2,
                "--destinationIdentityConnectionString", "Server=127.0.0.1,1;Database=identity;Connect Timeout=1;TrustServerCertificate=true",
                "--sourceOrchestratorConnectionString", "Server=127.0.0.1,1;Database=orchestrator",
            }));
        }

        [Fact]
        public void Connection_strings_get_encrypt_false_unless_they_name_encrypt()
        {
            Assert.Equal("server=s;Encrypt=False", ConnectionStringHelper.HandleEncryptOptionForConnectionString("Server=s"));
            Assert.Equal("server=s;encrypt=true", ConnectionStringHelper.HandleEncryptOptionForConnectionString("Server=s;Encrypt=true"));
            Assert.Null(ConnectionStringHelper.HandleEncryptOptionForConnectionString(null));
        }

        [Fact]
        public async Task A_destination_without_a_migration_the_source_has_is_not_compatible()
        {
            foreach (var (name, migrations) in new[] { ("source", new[] { "M1", "M2" }), ("destination", new[] { "M1" }) })
            {
                Execute(name, "CREATE TABLE __EFMigrationsHistory (MigrationId TEXT PRIMARY KEY, ProductVersion TEXT NOT NULL)");
                foreach (var migration in migrations)
                {
                    Execute(name, $"INSERT INTO __EFMigrationsHistory VALUES ('{migration}', '10.0')");
                }
            }

            var ex = await Assert.ThrowsAsync<InvalidOperationException>(() => Mover(new RecordingTableReplicator(null)).CheckDatabasesCompatibleAsync("source", "destination"));
            Assert.EndsWith("that the source has: M2.", ex.Message);
            await Mover(new RecordingTableReplicator(null)).CheckDatabasesCompatibleAsync("destination", "source");
        }

        [Fact]
        public async Task An_organization_is_copied_table_by_table_with_its_partition_columns_then_found_in_the_destination()
        {
            var organization = AddPartition("source");
            using (var destination = Contexts().BuildAndGetApplicationDbContext("destination"))
            {
                destination.Database.EnsureCreated();
            }
            var replicator = new RecordingTableReplicator(() => AddPartition("destination", organization));

            await Mover(replicator).RunMigrationForOrganizationAsync(organization, "source", "destination", organization.ToString(), false);

            Assert.Contains(replicator.Copied, c => c.Table == "[identity].[Partitions]" && c.PartitionIdColumn == "GlobalId" && c.PartitionId == organization);
            // The store contexts' schema comes from the first model EF Core built for their type.
            Assert.Contains(replicator.Copied, c => c.Table.EndsWith(".[Clients]"));
            Assert.True(replicator.Copied.FindIndex(c => c.Table == "[identity].[Partitions]") < replicator.Copied.FindIndex(c => c.Table.EndsWith(".[PersistedGrants]")));
        }

        [Fact]
        public async Task An_organization_missing_from_the_source_or_not_arriving_in_the_destination_fails_the_move()
        {
            var organization = AddPartition("source");
            using (var destination = Contexts().BuildAndGetApplicationDbContext("destination"))
            {
                destination.Database.EnsureCreated();
            }

            var unknown = Guid.NewGuid();
            var missing = await Assert.ThrowsAsync<InvalidOperationException>(() =>
                Mover(new RecordingTableReplicator(null)).RunMigrationForOrganizationAsync(unknown, "source", "destination", "x", false));
            var lost = await Assert.ThrowsAsync<InvalidOperationException>(() =>
                Mover(new RecordingTableReplicator(null)).RunMigrationForOrganizationAsync(organization, "source", "destination", "x", false));

            Assert.Contains(unknown.ToString(), missing.Message);
            Assert.Contains(organization.ToString(), lost.Message);
        }

        [Fact]
        public async Task A_rollback_cleans_each_identity_context_then_deletes_the_partition_row()
        {
            var organization = AddPartition("destination");
            var cleaner = new RecordingDatabaseCleaner();

            await Mover(new RecordingTableReplicator(null), cleaner).RunRollbackForOrganizationAsync(organization, "destination", "x", true);

            Assert.Equal(new[] { nameof(PersistedGrantDbContext), nameof(IdentityServerConfigurationDbContext), nameof(ApplicationDbContext) }, cleaner.Cleaned);
            Assert.Equal("GlobalId", cleaner.PartitionIdColumns["[identity].[Partitions]"]);
            using var check = Contexts().BuildAndGetApplicationDbContext("destination");
            Assert.False(check.Partitions.Any(p => p.GlobalId == organization));
        }

        private Guid AddPartition(string database, Guid? id = null)
        {
            using var db = Contexts().BuildAndGetApplicationDbContext(database);
            db.Database.EnsureCreated();
            var partition = new Partition { GlobalId = id ?? Guid.NewGuid(), Type = PartitionType.Organization };
            db.Partitions.Add(partition);
            db.SaveChanges();
            return partition.GlobalId;
        }

        private void Execute(string database, string sql)
        {
            using var command = _databases[database].CreateCommand();
            command.CommandText = sql;
            command.ExecuteNonQuery();
        }

        private SqliteContexts Contexts() => new SqliteContexts(_databases);

        private PartitionMover Mover(RecordingTableReplicator tableReplicator, RecordingDatabaseCleaner cleaner = null)
        {
            var contexts = Contexts();
            var settings = Options.Create(new WorkerAppSettings { PartitionIdColumns = { ["[identity].[Partitions]"] = "GlobalId" } });
            var replicator = new SqlDatabaseReplicator(tableReplicator, new RecordingDatabaseCleaner(), new NullLogger<SqlDatabaseReplicator>());
            var dataCleaner = new PartitionDataCleaner(contexts,
                new IdentityTableCleaner(cleaner ?? new RecordingDatabaseCleaner(), settings, new UiPathLogger<IdentityTableCleaner>(NullLoggerFactory.Instance)),
                new UiPathLogger<PartitionDataCleaner>(NullLoggerFactory.Instance));
            return new PartitionMover(contexts, replicator, dataCleaner,
                new DbReplicationFinalizer(contexts, new UiPathLogger<DbReplicationFinalizer>(NullLoggerFactory.Instance)),
                settings, new UiPathLogger<PartitionMover>(NullLoggerFactory.Instance));
        }

        private sealed class SqliteContexts : PartitionDbContextHelper
        {
            private readonly Dictionary<string, SqliteConnection> _databases;
            public SqliteContexts(Dictionary<string, SqliteConnection> databases) => _databases = databases;

            public override ApplicationDbContext BuildAndGetApplicationDbContext(string connectionString) =>
                new ApplicationDbContext(new DbContextOptionsBuilder<ApplicationDbContext>().UseSqlite(_databases[connectionString]).Options);

            public override IdentityServerConfigurationDbContext BuildAndGetIdentityServerConfigurationDbContext(string connectionString) =>
                new IdentityServerConfigurationDbContext(new DbContextOptionsBuilder<IdentityServerConfigurationDbContext>().UseSqlite(_databases[connectionString]).Options,
                    new ConfigurationStoreOptions { DefaultSchema = "identity" });

            public override PersistedGrantDbContext BuildAndGetPersistedGrantDbContext(string connectionString) =>
                new PersistedGrantDbContext(new DbContextOptionsBuilder<PersistedGrantDbContext>().UseSqlite(_databases[connectionString]).Options,
                    new OperationalStoreOptions { DefaultSchema = "identity" });
        }

        /// <summary>Records each table it is asked to copy; copying the partition table runs the given action.</summary>
        private sealed class RecordingTableReplicator : ITableReplicator
        {
            private readonly Action _onPartitionTable;
            public RecordingTableReplicator(Action onPartitionTable) => _onPartitionTable = onPartitionTable;
            public List<(string Table, string PartitionIdColumn, Guid PartitionId)> Copied { get; } = new();

            public Task<int> CopyAsync<T>(ReplicatorParameters parameters, CancellationToken cancellationToken)
            {
                Copied.Add((parameters.Table.FullTableName, parameters.PartitionIdColumn, parameters.PartitionId));
                if (parameters.Table.FullTableName == "[identity].[Partitions]")
                {
                    _onPartitionTable?.Invoke();
                }
                return Task.FromResult(1);
            }
        }

        private sealed class RecordingDatabaseCleaner : ISqlDatabaseCleaner, IWatermarkCleaner
        {
            public List<string> Cleaned { get; } = new();
            public IDictionary<string, string> PartitionIdColumns { get; private set; }

            public Task CleanAsync(string connectionStringSource, string operationId, Guid partitionId, DbContext dbContext,
                ISet<string> excludedTables, IDictionary<string, string> partitionIdColumn, CancellationToken cancellationToken)
            {
                Cleaned.Add(dbContext.GetType().Name);
                PartitionIdColumns = partitionIdColumn;
                return Task.CompletedTask;
            }

            public Task CleanAsync(string connectionString, Guid partitionId, DbContext dbContext, CancellationToken cancellationToken) => Task.CompletedTask;
        }
    }
}
