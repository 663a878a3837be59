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
using Newtonsoft.Json.Linq;
using UiPath.IdentityServer.Application;
using UiPath.IdentityServer.Application.Managers.Interfaces;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;
using UiPath.IdentityServer.Directory.Abstractions.Interfaces;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.Platform.Configuration.Abstractions;
using UiPath.Platform.Configuration.Util;
using Xunit;

namespace Enterprise.Tests.P149
{
    /// <summary>
    /// Directory connections through the registered adapter manager: secrets stay stored, callers
    /// only see them masked, and a masked value sent back keeps the stored secret.
    /// </summary>
    public class DirectoryConnectionTests : IDisposable
    {
        private readonly SqliteConnection _connection = new SqliteConnection("DataSource=:memory:");
        private readonly IHost _host;
        private readonly Partition _partition = new Partition { GlobalId = Guid.NewGuid(), Type = PartitionType.Organization };

        public DirectoryConnectionTests()
        {
            _connection.Open();
            _host = new HostBuilder().ConfigureServices((context, services) =>
            {
                services.Configure<AppSettings>(_ => { });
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
            _host.Services.GetRequiredService<IDirectoryAdapterManager>().RegisterDirectoryAdapter(new TestAdapter());
        }

        public void Dispose()
        {
            _host.Dispose();
            _connection.Dispose();
        }

        private async Task<T> InScopeAsync<T>(Func<IDirectoryConnectionService, Task<T>> action)
        {
            using var scope = _host.Services.CreateScope();
            return await action(scope.ServiceProvider.GetRequiredService<IDirectoryConnectionService>());
        }

        private string StoredConfiguration(long id)
        {
            using var scope = _host.Services.CreateScope();
            return scope.ServiceProvider.GetRequiredService<ApplicationDbContext>().DirectoryConnections.Single(c => c.Id == id).Configuration;
        }

        [Fact]
        public async Task SecretsAreStoredButShownMasked_AndAMaskedValueSentBackKeepsThem()
        {
            var created = await InScopeAsync(s => s.CreateConnectionAsync(new DirectoryConnection
            {
                PartitionId = _partition.Id, Type = "test", Configuration = "{\"server\":\"ldap.test\",\"password\":\"p@ss\"}"
            }));

            Assert.Equal(ConfigurationUtil.PasswordPlaceholder, (string)JObject.Parse(created.Configuration)["password"]);
            Assert.Equal("p@ss", (string)JObject.Parse(StoredConfiguration(created.Id))["password"]);

            // The web program's update: read the connection, then update it with the client's copy.
            var updated = await InScopeAsync(async s =>
            {
                var dbConnection = await s.GetConnectionAsync(created.Id);
                var sentBack = JObject.Parse(dbConnection.Configuration);
                sentBack["server"] = "ldap2.test";
                return await s.UpdateConnectionAsync(dbConnection, new DirectoryConnection { Configuration = sentBack.ToString() });
            });

            var stored = JObject.Parse(StoredConfiguration(created.Id));
            Assert.Equal("ldap2.test", (string)stored["server"]);
            Assert.Equal("p@ss", (string)stored["password"]);
            Assert.Equal(ConfigurationUtil.PasswordPlaceholder, (string)JObject.Parse(updated.Configuration)["password"]);
        }

        [Fact]
        public async Task ANewSecretReplacesTheStoredOne()
        {
            var created = await InScopeAsync(s => s.CreateConnectionAsync(new DirectoryConnection
            {
                PartitionId = _partition.Id, Type = "test", Configuration = "{\"server\":\"ldap.test\",\"password\":\"old\"}"
            }));

            await InScopeAsync(async s => await s.UpdateConnectionAsync(await s.GetConnectionAsync(created.Id),
                new DirectoryConnection { Configuration = "{\"server\":\"ldap.test\",\"password\":\"new\"}" }));

            Assert.Equal("new", (string)JObject.Parse(StoredConfiguration(created.Id))["password"]);
        }

        [Fact]
        public async Task UnknownAdapterTypeIsRejected()
        {
            await Assert.ThrowsAsync<ArgumentException>(() => InScopeAsync(s => s.CreateConnectionAsync(new DirectoryConnection
            {
                PartitionId = _partition.Id, Type = "none", Configuration = "{}"
            })));

            Assert.Equal(new[] { "test" }, _host.Services.GetRequiredService<IDirectoryAdapterManager>().GetAvailableDirectoryAdapters());
        }

        private sealed class TestAdapter : IDirectoryAdapterConfiguration
        {
            public DirectoryAdapterInfo GetAdapterInfo() => new DirectoryAdapterInfo { Identifier = "test" };

            public IEnumerable<ConfigurationEntry> GetConfiguration() => new ConfigurationEntry[]
            {
                new ConfigurationValue(ConfigurationValueType.String) { Key = "server" },
                new ConfigurationValue(ConfigurationValueType.Secret) { Key = "password" }
            };

            public Task<bool> ValidateConfigurationAsync(string adapterConfiguration) => Task.FromResult(true);

            public Task InitializeAsync(string adapterConfiguration) => Task.CompletedTask;

            public Task<IEnumerable<DirectoryEntityInfo>> SearchAsync(string term, DirectoryEntityType? type, int pageSize) => throw new NotSupportedException();

            public Task<DirectoryEntity> ResolveAsync(string entityId, DirectoryEntityType type) => throw new NotSupportedException();

            public Task<DirectoryEntity> ResolveByNameAsync(string entityName, DirectoryEntityType type) => throw new NotSupportedException();

            public Task<IEnumerable<string>> GetGroupIdsMembershipAsync(string userId, string[] groupIds) => throw new NotSupportedException();

            public Task<IEnumerable<DirectoryGroup>> GetGroupMembershipAsync(string userId, string[] groupIds) => throw new NotSupportedException();
        }
    }
}
