using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataMigrator.Cli.Migrators;
using DataMigrator.Orchestrator.Models;
using Microsoft.AspNetCore.Identity;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using Xunit;
using ILogger = Serilog.ILogger;

namespace Enterprise.Tests.P433
{
    /// <summary>
    /// The migrators that move rows from the orchestrator's database into the identity database,
    /// both on SQLite in memory instead of SQL Server.
    /// </summary>
    public class DatabaseMigratorTests : IDisposable
    {
        private static readonly ILogger Log = Serilog.Core.Logger.None;
        private readonly SqliteConnection _source = new SqliteConnection("DataSource=:memory:");
        private readonly SqliteConnection _destination = new SqliteConnection("DataSource=:memory:");
        private readonly Partition _host = new Partition { GlobalId = Guid.NewGuid(), Type = PartitionType.Host };

        public DatabaseMigratorTests()
        {
            _source.Open();
            _destination.Open();
            using var source = Source();
            source.Database.EnsureCreated();
            using var destination = Destination();
            destination.Database.EnsureCreated();
            destination.Partitions.Add(_host);
            destination.SaveChanges();
        }

        public void Dispose()
        {
            _source.Dispose();
            _destination.Dispose();
        }

        private OrchestratorDbContext Source() =>
            new OrchestratorDbContext(new DbContextOptionsBuilder<OrchestratorDbContext>().UseSqlite(_source).Options);

        private ApplicationDbContext Destination() =>
            new ApplicationDbContext(new DbContextOptionsBuilder<ApplicationDbContext>().UseSqlite(_destination).Options);

        private Guid AddAdminRole(int partitionId)
        {
            using var db = Destination();
            var role = new ApplicationRole { Id = Guid.NewGuid(), Name = "Admin", NormalizedName = "ADMIN" + partitionId, PartitionId = partitionId };
            db.Roles.Add(role);
            db.SaveChanges();
            return role.Id;
        }

        [Fact]
        public async Task HostUserRoles_GivesLiveHostUsersTheHostAdminRole_Once()
        {
            var otherPartition = new Partition { GlobalId = Guid.NewGuid(), Type = PartitionType.Tenant };
            using (var db = Destination())
            {
                db.Partitions.Add(otherPartition);
                db.SaveChanges();
            }

            AddAdminRole(otherPartition.Id);
            var adminRoleId = AddAdminRole(_host.Id);
            Guid hostUser = Guid.NewGuid(), alreadyAdmin = Guid.NewGuid();
            using (var source = Source())
            {
                source.Users.AddRange(
                    new Users { Key = hostUser, UserName = "host" },
                    new Users { Key = alreadyAdmin, UserName = "admin" },
                    new Users { Key = Guid.NewGuid(), UserName = "gone", IsDeleted = true },
                    new Users { Key = Guid.NewGuid(), UserName = "tenant", TenantId = 1 });
                source.SaveChanges();
            }

            using (var db = Destination())
            {
                db.Users.AddRange(
                    new ApplicationUser { Id = hostUser, UserName = "host", MasterPartitionId = _host.Id },
                    new ApplicationUser { Id = alreadyAdmin, UserName = "admin", MasterPartitionId = _host.Id });
                db.UserRoles.Add(new IdentityUserRole<Guid> { UserId = alreadyAdmin, RoleId = adminRoleId });
                db.SaveChanges();
            }

            var migrator = new HostUserRolesMigrator(Source, Destination, Log);
            await migrator.MigrateAsync();
            await migrator.MigrateAsync();

            using var check = Destination();
            var roles = check.UserRoles.ToList();
            Assert.Equal(2, roles.Count);
            Assert.All(roles, r => Assert.Equal(adminRoleId, r.RoleId));
            Assert.Equal(new[] { alreadyAdmin, hostUser }.OrderBy(g => g), roles.Select(r => r.UserId).OrderBy(g => g));
        }

        [Fact]
        public async Task HostUserRoles_WithoutHostAdminRole_Fails()
        {
            var ex = await Assert.ThrowsAsync<InvalidOperationException>(() => new HostUserRolesMigrator(Source, Destination, Log).MigrateAsync());

            Assert.Equal("Could not find HostAdmin role in IdentityServer.", ex.Message);
        }

        [Fact]
        public async Task K8sDirectoryConnection_SoftDeletesTheHostsActiveDirectoryConnection()
        {
            using (var db = Destination())
            {
                db.DirectoryConnections.AddRange(
                    new DirectoryConnection { PartitionId = _host.Id, Type = "ldap", Configuration = "{}" },
                    new DirectoryConnection { PartitionId = _host.Id, Type = "ldapad", Configuration = "{}" });
                db.SaveChanges();
            }

            await new K8sDirectoryConnectionMigrator(Destination, Log).MigrateAsync();

            using var check = Destination();
            var connections = check.DirectoryConnections.IgnoreQueryFilters().OrderBy(c => c.Id).ToList();
            Assert.False(connections[0].IsDeleted);
            Assert.True(connections[1].IsDeleted);
            Assert.NotNull(connections[1].DeletionTime);
        }

        /// <summary>
        /// Orchestrator users become partition-wide host settings keyed by the user's key: the
        /// smallest migrator over the batch base.
        /// </summary>
        private sealed class UserKeySettingMigrator : EntityMigrator<Users, Setting, string, ApplicationDbContext>
        {
            private readonly int _partitionId;

            public UserKeySettingMigrator(Func<OrchestratorDbContext> source, Func<ApplicationDbContext> destination, int partitionId)
                : base(source, destination, 2, Serilog.Core.Logger.None)
            {
                _partitionId = partitionId;
            }

            protected override string MigratorName => "UserKeySettings";

            protected override Setting ConvertSourceEntityToDestinationEntity(Users entity) =>
                entity.UserName == null ? null : new Setting { Key = entity.Key.ToString(), Value = entity.UserName, PartitionId = _partitionId };

            protected override void UpdateDestinationEntity(Setting sourceEntity, Setting destinationEntity) => destinationEntity.Value = sourceEntity.Value;

            protected override string GetSourceEntityKey(Users sourceEntity) => sourceEntity.Key.ToString();

            protected override Task<List<string>> GetExistingEntityKeysAtDestinationAsync() => DestinationDbContext.Settings.Select(s => s.Key).ToListAsync();

            protected override string GetDestinationEntityKey(Setting destinationEntity) => destinationEntity.Key;

            protected override async Task<IList<Setting>> GetEntitiesAtDestinationByKeysAsync(ISet<string> keys) =>
                await DestinationDbContext.Settings.Where(s => keys.Contains(s.Key)).ToListAsync();

            protected override IAsyncEnumerable<Users> GetEntitiesBatchFromSourceAsync(int skip, int take) =>
                SourceDbContext.Users.OrderBy(u => u.Id).Skip(skip).Take(take).AsAsyncEnumerable();

            protected override void AddEntitiesToDestination(List<Setting> entities) => DestinationDbContext.Settings.AddRange(entities);
        }

        [Fact]
        public async Task EntityMigrator_PagesThroughTheSource_AddingNewKeys_UpdatingExistingOnes_SkippingInvalidRows()
        {
            var existing = Guid.NewGuid();
            using (var db = Destination())
            {
                db.Settings.Add(new Setting { Key = existing.ToString(), Value = "old", PartitionId = _host.Id });
                db.SaveChanges();
            }

            using (var source = Source())
            {
                source.Users.AddRange(
                    new Users { Key = Guid.NewGuid(), UserName = "a" },
                    new Users { Key = existing, UserName = "renamed" },
                    new Users { Key = Guid.NewGuid(), UserName = null },
                    new Users { Key = Guid.NewGuid(), UserName = "d" },
                    new Users { Key = Guid.NewGuid(), UserName = "e" });
                source.SaveChanges();
            }

            await new UserKeySettingMigrator(Source, Destination, _host.Id).MigrateAsync();

            using var check = Destination();
            var values = check.Settings.Select(s => s.Value).OrderBy(v => v).ToList();
            Assert.Equal(new[] { "a", "d", "e", "renamed" }, values);
        }
    }
}
