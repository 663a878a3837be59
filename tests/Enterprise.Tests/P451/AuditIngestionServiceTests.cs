using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using UiPath.Platform.Audit.Client;
using UiPath.Platform.Audit.Client.Dtos;
using UiPath.Platform.Audit.Client.Interfaces;
using UiPath.Platform.Audit.Client.Mapping;
using UiPath.Platform.AuditService.Data;
using UiPath.Platform.AuditService.Data.DbContexts;
using UiPath.Platform.Service.ExceptionHandling;
using Xunit;

namespace Enterprise.Tests.P451
{
    public class AuditIngestionServiceTests : IDisposable
    {
        private sealed class OrganizationServer : HttpMessageHandler
        {
            public HttpStatusCode Status { get; set; } = HttpStatusCode.OK;

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
                Task.FromResult(new HttpResponseMessage(Status) { RequestMessage = request, Content = new StringContent($"{{\"id\":\"{request.RequestUri.Segments[^1]}\"}}") });
        }

        private readonly SqliteConnection _connection = new SqliteConnection("DataSource=:memory:");
        private readonly OrganizationServer _organizations = new OrganizationServer();
        private readonly ServiceProvider _provider;

        /// <summary>
        /// The audit API's registrations: the ingestion with its context (SQLite in-memory options in place of
        /// SQL Server's), the mapping profile, the organization service (part 450) and the logger.
        /// </summary>
        public AuditIngestionServiceTests()
        {
            _connection.Open();
            var services = new ServiceCollection();
            services.AddAuditIngestion("Server=sql.local;Database=Audit", new DatabaseRetryOptions());
            services.RemoveAll<IDbContextOptionsConfiguration<AuditDbContext>>();
            services.AddDbContext<AuditDbContext>(o => o.UseSqlite(_connection));
            services.AddAutoMapper(typeof(AuditIngestionServiceProfile));
            P450.OrganizationServiceTests.AddOrganizationService(services, _organizations);
            _provider = services.BuildServiceProvider();
            using var scope = _provider.CreateScope();
            scope.ServiceProvider.GetRequiredService<AuditDbContext>().Database.EnsureCreated();
        }

        public void Dispose()
        {
            _provider.Dispose();
            _connection.Dispose();
        }

        private async Task Ingest(Guid organizationId, AuditEventDto auditEvent)
        {
            using var scope = _provider.CreateScope();
            await scope.ServiceProvider.GetRequiredService<IAuditIngestionService>().IngestAuditEventAsync(organizationId, auditEvent);
        }

        private AuditDbContext Read() => _provider.CreateScope().ServiceProvider.GetRequiredService<AuditDbContext>();

        [Fact]
        public async Task An_event_is_stored_for_the_organization_with_its_user_and_camel_case_details()
        {
            var organizationId = Guid.NewGuid();
            var userId = Guid.NewGuid();

            await Ingest(organizationId, new AuditEventDto
            {
                Source = "Marketplace", Category = "Package", Action = "Create", DetailsVersion = "1", IsUserEvent = true,
                Details = new { PackageName = "Forms", Versions = new[] { 1, 2 } },
                User = new AuditUserDto { Id = userId, FullName = "Ana Pop", Email = "ana@example.com" }
            });
            await Ingest(organizationId, new AuditEventDto { Source = "Marketplace", Category = "Package", Action = "Delete" });

            var stored = Read().AuditEvents.OrderBy(e => e.Action).ToList();
            Assert.All(stored, e => Assert.Equal(organizationId, e.OrganizationId));
            var created = stored[0];
            Assert.Equal(("Marketplace", "Package", "Create", "1", true), (created.Source, created.Category, created.Action, created.DetailsVersion, created.IsUserEvent));
            Assert.Equal((userId, "Ana Pop", "ana@example.com"), (created.UserId.Value, created.FullName, created.Email));
            Assert.Equal("{\"packageName\":\"Forms\",\"versions\":[1,2]}", created.Details.Replace(" ", "").Replace("\r", "").Replace("\n", ""));
            var deleted = stored[1];
            Assert.Equal((null, null, null, null), (deleted.UserId, deleted.FullName, deleted.Email, deleted.Details));
        }

        [Fact]
        public async Task An_organization_the_organization_service_does_not_give_stores_nothing_and_the_failure_goes_to_the_caller()
        {
            _organizations.Status = HttpStatusCode.NotFound;

            await Assert.ThrowsAsync<BadServiceResponseException>(() => Ingest(Guid.NewGuid(), new AuditEventDto { Action = "Create" }));

            Assert.Empty(Read().AuditEvents);
        }
    }
}
