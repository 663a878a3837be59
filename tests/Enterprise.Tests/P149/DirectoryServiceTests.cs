using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IdentityServer4.EntityFramework.Options;
using Microsoft.AspNetCore.Identity;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using UiPath.IdentityServer.Application;
using UiPath.IdentityServer.Application.Directory;
using UiPath.IdentityServer.Application.Managers.Interfaces;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;
using UiPath.IdentityServer.Directory.Abstractions.Interfaces;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.Platform.Configuration.Abstractions;
using Xunit;

namespace Enterprise.Tests.P149
{
    /// <summary>
    /// The directory service as the application services register it, over the program's own
    /// context on SQLite in memory, with one directory connection to an adapter written here.
    /// </summary>
    public class DirectoryServiceTests : IDisposable
    {
        private readonly SqliteConnection _connection = new SqliteConnection("DataSource=:memory:");
        private readonly IHost _host;
        private readonly Partition _partition = new Partition { GlobalId = Guid.NewGuid(), Type = PartitionType.Organization, Status = PartitionStatus.Active };
        private readonly ApplicationUser _ann;
        private readonly Group _admins;
        private readonly FakeAdapter _adapter = new FakeAdapter();

        public DirectoryServiceTests()
        {
            _connection.Open();
            _host = new HostBuilder().ConfigureServices((context, services) =>
            {
                services.Configure<AppSettings>(s => s.Directory = new DirectorySettings { UseEmailAsIdentityName = false, LocalDirectoryName = "local", SearchResultPageSize = 10 });
                services.AddApplicationServices(new AppSettings(), context.HostingEnvironment);
                services.AddDbContext<ApplicationDbContext>(o => o.UseSqlite(_connection));
                services.AddSingleton(new ConfigurationStoreOptions());
                services.AddDistributedMemoryCache();
                services.AddSingleton<ILookupNormalizer, UpperInvariantLookupNormalizer>();
            }).Build();

            using var scope = _host.Services.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();
            db.Database.EnsureCreated();
            db.Partitions.Add(_partition);
            db.SaveChanges();
            _ann = new ApplicationUser { Id = Guid.NewGuid(), UserName = "ann", Email = "ann@corp.test", Name = "Ann", Surname = "Lee", MasterPartitionId = _partition.Id, IsActive = true };
            var bob = new ApplicationUser { Id = Guid.NewGuid(), UserName = "bob", Email = "bob@corp.test", MasterPartitionId = _partition.Id, IsActive = true };
            db.Users.AddRange(_ann, bob);
            _admins = new Group { Id = Guid.NewGuid(), Name = "Analysts", PartitionId = _partition.Id };
            db.Groups.Add(_admins);
            db.UserPartitions.Add(new global::Infrastructure.Data.Entities.UserPartition { UserId = _ann.Id, PartitionId = _partition.Id });
            db.UserGroups.Add(new UserGroup { UserId = _ann.Id, GroupId = _admins.Id, PartitionId = _partition.Id });
            db.DirectoryConnections.Add(new DirectoryConnection { PartitionId = _partition.Id, Type = "fake", Configuration = "{\"password\":\"secret\"}", CreationTime = DateTime.UtcNow });
            db.SaveChanges();
            _host.Services.GetRequiredService<IDirectoryAdapterManager>().RegisterDirectoryAdapter(_adapter);
        }

        public void Dispose()
        {
            _host.Dispose();
            _connection.Dispose();
        }

        private async Task<T> InScopeAsync<T>(Func<IDirectoryService, Task<T>> action)
        {
            using var scope = _host.Services.CreateScope();
            return await action(scope.ServiceProvider.GetRequiredService<IDirectoryService>());
        }

        [Fact]
        public async Task Search_ListsLocalGroupsAndUsers_ThenTheConnectionsEntries()
        {
            var found = (await InScopeAsync(s => s.SearchAsync(_partition.GlobalId, "an", null))).ToList();

            Assert.Equal(new[] { "Analysts", "ann", "an-remote" }, found.Select(e => e.IdentityName));
            Assert.Equal(new[] { "local", "local", "fake" }, found.Select(e => e.Source));
            // The adapter was set up with the stored configuration, secrets unmasked.
            Assert.Equal("{\"password\":\"secret\"}", _adapter.Configuration);

            var usersOnly = await InScopeAsync(s => s.SearchAsync(_partition.GlobalId, "an", DirectoryEntityType.User));
            Assert.DoesNotContain(usersOnly, e => e.Type == DirectoryEntityType.Group && e.Source == "local");

            Assert.Null(await InScopeAsync(s => s.SearchAsync(Guid.NewGuid(), "an", null)));
        }

        [Fact]
        public async Task Resolve_FindsLocalEntitiesByIdOrName_AndAsksTheConnectionForOthers()
        {
            var byId = Assert.IsType<DirectoryUser>(await InScopeAsync(s => s.ResolveAsync(_partition.GlobalId, _ann.Id.ToString(), DirectoryEntityType.User)));
            Assert.Equal("ann", byId.Name);
            Assert.Equal("Ann Lee", byId.DisplayName);

            var byName = Assert.IsType<DirectoryGroup>(await InScopeAsync(s => s.ResolveByNameAsync(_partition.GlobalId, "Analysts", DirectoryEntityType.Group)));
            Assert.Equal(_admins.Id.ToString(), byName.Identifier);

            var remote = await InScopeAsync(s => s.ResolveAsync(_partition.GlobalId, "S-1-5-21", DirectoryEntityType.User));
            Assert.Equal("fake", remote.Source);
        }

        [Fact]
        public async Task GroupMembership_KeepsOnlyTheAskedGroupsTheUserIsIn()
        {
            var groups = (await InScopeAsync(s => s.GetGroupMembershipAsync(_partition.GlobalId, _ann.Id.ToString(),
                new[] { _admins.Id.ToString(), Guid.NewGuid().ToString() }))).ToList();

            Assert.Equal(new[] { "Analysts" }, groups.Select(g => g.Name));
        }

        private sealed class FakeAdapter : IDirectoryAdapterConfiguration
        {
            public string Configuration;

            public DirectoryAdapterInfo GetAdapterInfo() => new DirectoryAdapterInfo { Identifier = "fake" };

            public IEnumerable<ConfigurationEntry> GetConfiguration() => new ConfigurationEntry[]
            {
                new ConfigurationValue(ConfigurationValueType.Secret) { Key = "password" }
            };

            public Task<bool> ValidateConfigurationAsync(string adapterConfiguration) => Task.FromResult(true);

            public Task InitializeAsync(string adapterConfiguration)
            {
                Configuration = adapterConfiguration;
                return Task.CompletedTask;
            }

            public Task<IEnumerable<DirectoryEntityInfo>> SearchAsync(string term, DirectoryEntityType? type, int pageSize) =>
                Task.FromResult<IEnumerable<DirectoryEntityInfo>>(new[]
                {
                    new DirectoryEntityInfo { Source = "fake", IdentityName = term + "-remote", Type = DirectoryEntityType.User }
                });

            public Task<DirectoryEntity> ResolveAsync(string entityId, DirectoryEntityType type) =>
                Task.FromResult<DirectoryEntity>(new DirectoryUser { Source = "fake", Identifier = entityId });

            public Task<DirectoryEntity> ResolveByNameAsync(string entityName, DirectoryEntityType type) => Task.FromResult<DirectoryEntity>(null);

            public Task<IEnumerable<string>> GetGroupIdsMembershipAsync(string userId, string[] groupIds) => Task.FromResult(Enumerable.Empty<string>());

            public Task<IEnumerable<DirectoryGroup>> GetGroupMembershipAsync(string userId, string[] groupIds) => Task.FromResult(Enumerable.Empty<DirectoryGroup>());
        }
    }
}
