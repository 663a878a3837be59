using System;
using System.Linq;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using UiPath.Platform.UnifiedAudit.Client.EntityFrameworkCore.Entities;
using UiPath.Platform.UnifiedAudit.Client.EntityFrameworkCore.Extensions;
using UiPath.Platform.UnifiedAudit.Common.EntityFrameworkCore.Enums;
using Xunit;

namespace Enterprise.Tests.P011
{
    public class AuditModelBuilderTests
    {
        private sealed class HostContext : DbContext
        {
            public HostContext(DbContextOptions<HostContext> options) : base(options) { }

            protected override void OnModelCreating(ModelBuilder modelBuilder) => modelBuilder.AddAuditModel();
        }

        [Fact]
        public void A_context_with_the_audit_model_gets_the_seeded_version_and_stores_new_events_as_new_v1()
        {
            using var connection = new SqliteConnection("DataSource=:memory:");
            connection.Open();
            using var context = new HostContext(new DbContextOptionsBuilder<HostContext>().UseSqlite(connection).Options);
            context.Database.EnsureCreated();

            context.Add(new UnifiedAuditEvent { Id = Guid.NewGuid(), CreatedOn = DateTime.UtcNow, EventType = "Create", EventSource = "oms", EventTarget = "Tenant" });
            context.SaveChanges();

            Assert.Equal(new[] { 1 }, context.Set<UnifiedAuditClientVersion>().Select(v => v.Version).ToArray());
            using var command = connection.CreateCommand();
            command.CommandText = "SELECT Version, State FROM UnifiedAuditEvents";
            using (var reader = command.ExecuteReader())
            {
                Assert.True(reader.Read());
                Assert.Equal((long)AuditEventVersion.V1, reader.GetInt64(0));
                Assert.Equal((long)AuditEventState.New, reader.GetInt64(1));
            }
            command.CommandText = "SELECT name FROM sqlite_master WHERE type = 'index' AND tbl_name = 'UnifiedAuditEvents' ORDER BY name";
            using (var reader = command.ExecuteReader())
            {
                Assert.True(reader.Read());
                Assert.Equal("IX_State", reader.GetString(0));
                Assert.True(reader.Read());
                Assert.Equal("IX_TransitoryAuditEvents_CreatedOn", reader.GetString(0));
            }
        }
    }
}
