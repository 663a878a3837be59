using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Platform.UnifiedAudit.Client.Api.DTOs;
using UiPath.Platform.UnifiedAudit.Client.Api.Exceptions;
using UiPath.Platform.UnifiedAudit.Client.Api.Extensions;
using UiPath.Platform.UnifiedAudit.Client.Api.Interfaces;
using UiPath.Platform.UnifiedAudit.Client.Api.Options;
using UiPath.Platform.UnifiedAudit.Client.EntityFrameworkCore.Entities;
using UiPath.Platform.UnifiedAudit.Client.EntityFrameworkCore.Extensions;
using UiPath.Platform.UnifiedAudit.Common.EntityFrameworkCore.Enums;
using Xunit;

namespace Enterprise.Tests.P062
{
    /// <summary>
    /// Part 062: the unified audit client registered by ConfigureUnifiedAudit, writing events into a
    /// host context's audit tables on SQLite in memory.
    /// </summary>
    public class UnifiedAuditClientTests : IDisposable
    {
        private readonly SqliteConnection _connection = new SqliteConnection("DataSource=:memory:");
        private readonly HostContext _context;

        public UnifiedAuditClientTests()
        {
            _connection.Open();
            _context = new HostContext(new DbContextOptionsBuilder<HostContext>().UseSqlite(_connection).Options);
            _context.Database.EnsureCreated();
        }

        public void Dispose()
        {
            _context.Dispose();
            _connection.Dispose();
        }

        private static IUnifiedAuditClient Client(bool disabled = false) =>
            new ServiceCollection().ConfigureUnifiedAudit(new UnifiedAuditOptions { DisableAudit = disabled })
                .BuildServiceProvider().GetRequiredService<IUnifiedAuditClient>();

        private static AuditEventDto Event(string details = "{\"id\":1}") => new AuditEventDto
        {
            OrganizationId = Guid.NewGuid(), ActorId = Guid.NewGuid(), ActorName = "ann",
            EventSource = "Sample-Do-Not-Use", EventTarget = "AuthorService", EventType = "Insert", EventDetails = details,
        };

        private Task<bool> AddNote(bool succeed)
        {
            _context.Notes.Add(new Note { Text = "n" });
            _context.SaveChanges();
            return Task.FromResult(succeed);
        }

        [Fact]
        public async Task An_action_that_succeeds_is_committed_with_its_new_v1_audit_event()
        {
            Assert.True(await Client().ExecuteAndAuditActionAsync(_context, () => AddNote(true), Event()));

            Assert.Equal(1, _context.Notes.Count());
            var stored = Assert.Single(_context.Events.AsNoTracking());
            Assert.Equal(("Insert", AuditEventState.New, AuditEventVersion.V1, "ann"), (stored.EventType, stored.State, stored.Version, stored.ActorName));
        }

        [Fact]
        public async Task An_action_that_reports_failure_or_throws_is_rolled_back_without_an_event()
        {
            Assert.False(await Client().ExecuteAndAuditActionAsync(_context, () => AddNote(false), Event()));
            _context.ChangeTracker.Clear();
            await Assert.ThrowsAsync<InvalidOperationException>(() => Client().ExecuteAndAuditActionAsync(_context,
                async () => { await AddNote(true); throw new InvalidOperationException(); }, Event()));
            _context.ChangeTracker.Clear();

            Assert.Empty(_context.Notes);
            Assert.Empty(_context.Events);
        }

        [Fact]
        public async Task Inside_the_callers_transaction_the_event_commits_or_rolls_back_with_it()
        {
            await using (var transaction = await _context.Database.BeginTransactionAsync())
            {
                Assert.Equal(5, await Client().ExecuteAndAuditActionAsync(_context, () => Task.FromResult(5), Event()));
                await Client().IngestAuditEventAsync(_context, Event());
                await transaction.RollbackAsync();
            }
            Assert.Empty(_context.Events);

            await Client().IngestAuditEventAsync(_context, Event(null));
            Assert.Single(_context.Events);
        }

        [Theory]
        [InlineData("Unknown", "AuthorService", "Insert", "{}", "Invalid event source Unknown.")]
        [InlineData("Sample-Do-Not-Use", "AuthorService", "Burn", "{}", "Invalid event type Burn for event source Sample-Do-Not-Use.")]
        [InlineData("Sample-Do-Not-Use", "AuthorService", "Insert", "not json", null)]
        public async Task Events_outside_the_catalogue_or_with_invalid_fields_are_refused_before_the_action_runs(string source, string target, string type, string details, string message)
        {
            var auditEvent = Event(details);
            (auditEvent.EventSource, auditEvent.EventTarget, auditEvent.EventType) = (source, target, type);
            var ran = false;

            var ex = await Assert.ThrowsAsync<InvalidAuditEventException>(() =>
                Client().ExecuteAndAuditActionAsync(_context, () => { ran = true; return Task.CompletedTask; }, auditEvent));

            Assert.False(ran);
            if (message != null)
            {
                Assert.Equal(message, Assert.Single(ex.ValidationErrors));
            }
        }

        [Fact]
        public async Task An_empty_organization_id_is_refused_and_a_disabled_client_runs_the_action_without_auditing()
        {
            var auditEvent = Event();
            auditEvent.OrganizationId = Guid.Empty;
            await Assert.ThrowsAsync<InvalidAuditEventException>(() => Client().IngestAuditEventAsync(_context, auditEvent));

            Assert.False(await Client(disabled: true).ExecuteAndAuditActionAsync(_context, () => AddNote(false), Event()));
            Assert.Equal(5, await Client(disabled: true).ExecuteAndAuditActionAsync(_context, () => Task.FromResult(5), Event()));
            await Client(disabled: true).IngestAuditEventAsync(_context, Event());
            Assert.Single(_context.Notes);
            Assert.Empty(_context.Events);
        }

        private sealed class Note
        {
            public int Id { get; set; }
            public string Text { get; set; }
        }

        private sealed class HostContext : DbContext
        {
            public HostContext(DbContextOptions<HostContext> options) : base(options) { }

            public DbSet<Note> Notes => Set<Note>();
            public DbSet<UnifiedAuditEvent> Events => Set<UnifiedAuditEvent>();

            protected override void OnModelCreating(ModelBuilder modelBuilder)
            {
                modelBuilder.Entity<Note>();
                modelBuilder.AddAuditModel();
            }
        }
    }
}
