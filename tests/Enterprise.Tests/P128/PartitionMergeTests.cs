using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Enterprise.Tests.P036;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging.Abstractions;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.PartitionMerge;
using UiPath.IdentityServer.PartitionMerge.Clients.Identity;
using UiPath.Platform.Logging.Abstractions;
using Xunit;
using static UiPath.IdentityServer.Common.Constants;
using static UiPath.IdentityServer.Common.IdentityServerResources;

namespace Enterprise.Tests.P128
{
    /// <summary>
    /// Part 128: the tenant made for a merge (service token, then the tenant call), the user conflict check
    /// between two organizations, and the user type the merger writes.
    /// </summary>
    public class PartitionMergeTests : IDisposable
    {
        private readonly SqliteConnection _connection = new SqliteConnection("DataSource=:memory:");

        public PartitionMergeTests() => _connection.Open();

        public void Dispose() => _connection.Dispose();

        [Fact]
        public async Task A_tenant_is_created_with_the_service_token_of_the_oms_client()
        {
            var requests = new List<string>();
            await using var server = await LoopbackHttpServer.StartAsync(async context =>
            {
                var body = await new StreamReader(context.Request.Body).ReadToEndAsync();
                requests.Add($"{context.Request.Path} {context.Request.Headers.Authorization} {body}");
                await context.Response.WriteAsync(context.Request.Path.Value!.EndsWith("/token")
                    ? "{\"access_token\":\"tok\"}"
                    : "{\"Name\":\"Merged\",\"Id\":\"t-1\",\"Status\":\"Enabled\",\"OperationId\":\"op\"}");
            });
            using var client = new IdentityClient(new UiPathLogger<IdentityClient>(NullLoggerFactory.Instance));
            var tenantId = Guid.NewGuid();

            var tenant = await new TenantCreator(client, new UiPathLogger<TenantCreator>(NullLoggerFactory.Instance))
                .CreateTenantAsync("org-1", tenantId, "Merged", server.Url, "s3cret");

            Assert.Equal(("Merged", "t-1", "org-1", "op"), (tenant.Name, tenant.Id, tenant.OrganizationId, tenant.OperationId));
            Assert.Equal($"/identity_/connect/token  grant_type=client_credentials&client_id={WellKnownClientIds.OMS}&client_secret=s3cret", requests[0]);
            Assert.StartsWith("/organization/api/organization/org-1/tenants Bearer tok {", requests[1]);
            Assert.Contains($"\"id\":\"{tenantId}\"", requests[1]);
        }

        [Fact]
        public async Task A_refused_token_stops_before_the_tenant_is_asked_for()
        {
            var calls = 0;
            await using var server = await LoopbackHttpServer.StartAsync(context =>
            {
                calls++;
                context.Response.StatusCode = 401;
                return Task.CompletedTask;
            });
            using var client = new IdentityClient(new UiPathLogger<IdentityClient>(NullLoggerFactory.Instance));

            await Assert.ThrowsAsync<Exception>(() => new TenantCreator(client, new UiPathLogger<TenantCreator>(NullLoggerFactory.Instance))
                .CreateTenantAsync("org-1", Guid.NewGuid(), "Merged", server.Url, "wrong"));
            Assert.Equal(1, calls);
        }

        [Fact]
        public async Task A_refused_tenant_call_fails_instead_of_returning_a_tenant()
        {
            await using var server = await LoopbackHttpServer.StartAsync(async context =>
            {
                var isToken = context.Request.Path.Value!.EndsWith("/token");
                if (!isToken)
                    context.Response.StatusCode = 409;
                await context.Response.WriteAsync(isToken ? "{\"access_token\":\"tok\"}" : "{\"message\":\"Tenant already exists\"}");
            });
            using var client = new IdentityClient(new UiPathLogger<IdentityClient>(NullLoggerFactory.Instance));

            var error = await Assert.ThrowsAsync<Exception>(() => new TenantCreator(client, new UiPathLogger<TenantCreator>(NullLoggerFactory.Instance))
                .CreateTenantAsync("org-1", Guid.NewGuid(), "Merged", server.Url, "s3cret"));
            Assert.Contains("Conflict", error.Message);
        }

        [Fact]
        public void Users_of_the_two_organizations_block_the_merge_only_when_an_email_less_name_clashes()
        {
            var db = new SqliteContexts(_connection).BuildAndGetApplicationDbContext(null);
            db.Database.EnsureCreated();
            Guid Org(params (string Name, string Email)[] users)
            {
                var partition = new Partition { GlobalId = Guid.NewGuid(), Type = PartitionType.Organization };
                db.Partitions.Add(partition);
                db.SaveChanges();
                foreach (var (name, email) in users)
                    db.Users.Add(new ApplicationUser { UserName = name, NormalizedUserName = $"{name}@{partition.Id}", Email = email, MasterPartitionId = partition.Id });
                db.SaveChanges();
                return partition.GlobalId;
            }
            var merger = new PartitionMerger(new SqliteContexts(_connection), new UiPathLogger<PartitionMerger>(NullLoggerFactory.Instance));
            var sourceA = Org(("bob", null), ("ann", "ann@x"));
            var targetA = Org(("bob", "bob@x"), ("ann", null));
            var sourceB = Org(("eve", "eve@x"), ("joe", null));
            var targetB = Org(("eve", "eve@x"), ("joe", null));

            var blocked = merger.CheckIfUsersHaveConflict(null, new List<Guid> { sourceA }, new List<Guid> { targetA }, Serilog.Core.Logger.None);
            var warned = merger.CheckIfUsersHaveConflict(null, new List<Guid> { sourceB }, new List<Guid> { targetB }, Serilog.Core.Logger.None);

            Assert.Equal(CheckUserConflictResult.BlockByConflict, blocked.Item5);
            Assert.Equal(new[] { "bob" }, blocked.Item1[targetA]);
            Assert.Equal(new[] { "ann@x" }, blocked.Item2[targetA]["ann"]);
            Assert.Equal(CheckUserConflictResult.LetCustomerStopOrContinue, warned.Item5);
            Assert.Equal(new[] { "eve@x" }, warned.Item3[targetB]);
            Assert.Equal(new[] { "joe" }, warned.Item4[targetB]);
            Assert.Equal(CheckUserConflictResult.Continue,
                merger.CheckIfUsersHaveConflict(null, new List<Guid> { sourceA }, new List<Guid> { targetB }, Serilog.Core.Logger.None).Item5);
        }

        [Fact]
        public void A_user_made_local_gets_the_stored_user_type_number_and_its_id_is_quoted()
        {
            Assert.Equal("Update [identity].[AspNetUsers] Set Type = 0 WHERE Id = 'a''b'", PartitionMergeSqlHelper.SetToLocalUserSql("a'b"));
        }

        private sealed class SqliteContexts : PartitionDbContextHelper
        {
            private readonly SqliteConnection _connection;
            public SqliteContexts(SqliteConnection connection) => _connection = connection;
            public override ApplicationDbContext BuildAndGetApplicationDbContext(string connectionString) =>
                new ApplicationDbContext(new DbContextOptionsBuilder<ApplicationDbContext>().UseSqlite(_connection).Options);
        }
    }
}
