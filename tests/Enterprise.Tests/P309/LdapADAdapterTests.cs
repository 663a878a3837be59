using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;
using UiPath.IdentityServer.Directory.Abstractions.Interfaces;
using UiPath.IdentityServer.Directory.LdapAD;
using UiPath.IdentityServer.Resources.Server;
using UiPath.Platform.Logging.Abstractions;
using Xunit;

namespace Enterprise.Tests.P309
{
    // No domain controller is reachable here: the adapter's connections (clients and the driver that
    // retries over them) are its own overridable factory methods, which these tests answer in memory.
    public class LdapADAdapterTests
    {
        private sealed class FakeClient : ILdapClient
        {
            public Func<Task> Init = () => Task.CompletedTask;
            public IEnumerable<string> MemberGroupIds = Array.Empty<string>();
            public string DcUrl { get; init; }
            public Task InitConnectionAsync() => Init();
            public Task<IEnumerable<string>> SearchMemberGroupIdsAsync(string userDN, CancellationToken token = default) => Task.FromResult(MemberGroupIds);
            public Task<IEnumerable<T>> SearchAsync<T>(string filter, string[] attributes, int scope, int? pageSize = null, CancellationToken cancellationToken = default) => throw new NotSupportedException();
            public Task<(string currentSite, string nextClosestSite)> DiscoverSiteAsync(string domain) => throw new NotSupportedException();
            public Task<IEnumerable<(string dnsDomainName, string netbiosDomainName)>> GetAllDomainsInForestAsync(CancellationToken token = default) => throw new NotSupportedException();
            public Task<IEnumerable<(string dnsDomainName, string netbiosDomainName, string rootDomainName)>> GetAllDomainsInTrustedForestAsync(CancellationToken token = default) => throw new NotSupportedException();
            public Task<IEnumerable<(string dnsDomainName, string netbiosDomainName)>> GetAllTrustedDomainsAsync(CancellationToken token = default) => throw new NotSupportedException();
            public bool IsConnectionAlive() => true;
            public void Dispose() { }
        }

        private sealed class FakeDriver : ILdapDriver
        {
            public readonly List<(string Domain, string Filter)> Calls = new();
            public FakeClient Client = new();
            public Func<string, DirectoryEntity> Entity = _ => null;
            public Func<string, IDictionary<string, DirectoryEntity>> Map = _ => new Dictionary<string, DirectoryEntity>();

            public Task<T> RetryAsync<T>(string domainName, Func<ILdapClient, Task<T>> action)
            {
                Calls.Add((domainName, null));
                return action(Client);
            }

            public Task<DirectoryEntity> GetEntityWithRetryAsync(string domainName, string ldapFilter, DirectoryEntityType entityType, CancellationToken cancellationToken = default)
            {
                Calls.Add((domainName, ldapFilter));
                return Task.FromResult(Entity(domainName));
            }

            public Task<IEnumerable<DirectoryEntityInfo>> GetEntitiesWithRetryAsync(string domainName, string ldapFilter, int pageSize, CancellationToken cancellationToken = default)
            {
                Calls.Add((domainName, ldapFilter));
                return Task.FromResult<IEnumerable<DirectoryEntityInfo>>(new[] { new DirectoryEntityInfo { Identifier = "found@" + domainName } });
            }

            public Task<IDictionary<string, DirectoryEntity>> GetEntitiesMapWithRetryAsync(string domainName, string ldapFilter, DirectoryEntityType entityType, Dictionary<string, string> ids, CancellationToken cancellationToken = default)
            {
                Calls.Add((domainName, ldapFilter));
                return Task.FromResult(Map(domainName));
            }
        }

        // A cache that has the domains' connections already (as another instance would have saved
        // them), so that initializing reaches no domain controller.
        private sealed class LoadedCache : LdapConnectionCache
        {
            internal override Task<bool> LoadDCsFromCacheAsync(LdapConfig ldapConfig) => Task.FromResult(true);
        }

        // One domain served by two controllers in one layer.
        private sealed class TwoControllers : LdapConnectionCache
        {
            public override LdapDomainConfig GetLdapDomainConfig(LdapConfig config, string domainName) =>
                new() { DomainName = domainName, LdapUrls = { new List<string> { "dc1", "dc2" } }, Mutex = new SemaphoreSlim(1) };
        }

        private sealed class TestAdapter : LdapADAdapter
        {
            public readonly FakeDriver Driver = new();
            public readonly List<string> ClientUrls = new();
            public Func<Task> ClientInit = () => Task.CompletedTask;

            public TestAdapter() : this(new LoadedCache())
            {
            }

            private TestAdapter(LoadedCache cache) : base(cache, new UiPathLogger<LdapADAdapter>(NullLoggerFactory.Instance))
                => cache.Initalize(new UiPathLogger<LdapADAdapter>(NullLoggerFactory.Instance), null);

            internal override ILdapClient CreateLdapClient(LdapConfig ldapConfig, LdapDomainConfig connectConfig, string url, IUiPathLogger logger)
            {
                ClientUrls.Add(url);
                return new FakeClient { DcUrl = url, Init = ClientInit };
            }

            internal override ILdapDriver CreateLdapDriver(LdapConfig ldapConfig, ILdapConnectionCache ldapConnectionCache, IUiPathLogger logger) => Driver;

            internal override bool IsWinPlatform() => false;
        }

        private const string Configuration = "{\"Domain\":\"corp.test\",\"Username\":\"CORP\\\\svc\",\"Password\":\"pw\",\"EnableDCDiscovery\":false}";

        [Fact]
        public async Task ValidateConfiguration_BindsToTheDomainAndReportsWhatFailed()
        {
            var adapter = new TestAdapter();
            IDirectoryAdapterConfiguration contract = adapter;

            Assert.True(await contract.ValidateConfigurationAsync(Configuration));
            Assert.Equal(new[] { "corp.test" }, adapter.ClientUrls);

            adapter.ClientInit = () => throw new LdapException(49, "invalid credentials");
            Assert.Equal(Resource.InvalidCredentials, (await Assert.ThrowsAsync<ArgumentException>(() => contract.ValidateConfigurationAsync(Configuration))).Message);

            adapter.ClientInit = () => throw new LdapException(81, "server down");
            Assert.Equal(Resource.DomainUnreachable, (await Assert.ThrowsAsync<ArgumentException>(() => contract.ValidateConfigurationAsync(Configuration))).Message);
        }

        [Fact]
        public async Task Driver_MovesOnToTheNextControllerWhenOneIsUnavailable()
        {
            var driver = new MsLdapDriver(new LdapConfig(), new TwoControllers(), new UiPathLogger<MsLdapDriver>(NullLoggerFactory.Instance));
            driver._createLdapClient = (_, _, url, _) => new FakeClient { DcUrl = url };
            var calls = 0;

            var url = await driver.RetryAsync("corp.test", client => calls++ == 0 ? throw new LdapException(81, "server down") : Task.FromResult(client.DcUrl));

            Assert.Equal(2, calls);
            Assert.StartsWith("dc", url);
        }

        [Fact]
        public async Task ValidateConfiguration_RefusesMissingSettings()
        {
            var adapter = new TestAdapter();

            foreach (var configuration in new[] { " ", "{not json", "{\"Domain\":\"corp.test\"}", "{\"UseKerberosAuth\":true}" })
            {
                var error = await Assert.ThrowsAsync<ArgumentException>(() => adapter.ValidateConfigurationAsync(configuration));
                Assert.Equal(Resource.InvalidADConfig, error.Message);
                Assert.IsType<DirectoryAdapterException>(error.InnerException);
            }

            Assert.Empty(adapter.ClientUrls);
            Assert.Equal(new[] { "Domain", "Username", "Password" }, adapter.GetConfiguration().Select(c => c.Key));
            Assert.Equal("Password", adapter.GetConfiguration().Last().DisplayName);
        }

        [Fact]
        public async Task Search_TakesTheDomainFromTheTermAndKeepsIt()
        {
            var adapter = new TestAdapter();
            IDirectoryAdapter contract = adapter;

            var results = await contract.SearchAsync("CORP\\jo", DirectoryEntityType.User, 5);

            Assert.Equal("found@CORP", results.Single().Identifier);
            Assert.Equal(("CORP", "(&(&(objectCategory=person)(objectClass=user))(|(sAMAccountName=jo*)(givenName=jo*)(sn=jo*)(mail=jo*))(!(userAccountControl:1.2.840.113556.1.4.803:=2)))"), adapter.Driver.Calls.Single());

            await contract.SearchAsync("ann", null, 5);
            Assert.Equal("CORP", adapter.Driver.Calls.Last().Domain);

            foreach (var term in new[] { "", "a*", "x)(cn=*" })
            {
                Assert.Equal(DirectoryAdapterErrorCode.SearchTermNull, (await Assert.ThrowsAsync<DirectoryAdapterException>(() => contract.SearchAsync(term, null, 5))).ErrorCode);
            }
        }

        [Fact]
        public async Task Resolve_NeedsNameAndDomain()
        {
            var adapter = new TestAdapter();
            adapter.Driver.Entity = domain => new DirectoryUser { Identifier = "S-1-5-21-9@" + domain };

            var user = await ((IDirectoryAdapter)adapter).ResolveAsync("S-1-5-21-9@corp.test", DirectoryEntityType.User);

            Assert.Equal("S-1-5-21-9@corp.test", user.Identifier);
            Assert.Contains("(objectSid=S-1-5-21-9)", adapter.Driver.Calls.Single().Filter);
            Assert.Equal(DirectoryAdapterErrorCode.ResolveUserEntityNotFound,
                (await Assert.ThrowsAsync<DirectoryAdapterException>(() => adapter.ResolveAsync("S-1-5-21-9", DirectoryEntityType.User))).ErrorCode);
            Assert.Equal(DirectoryAdapterErrorCode.ResolveByNameNotPlatformFriendlyName,
                (await Assert.ThrowsAsync<DirectoryAdapterException>(() => adapter.ResolveByNameAsync("admins", DirectoryEntityType.Group))).ErrorCode);
        }

        [Fact]
        public async Task GroupMembership_KeepsTheAskedGroupsTheUserIsIn()
        {
            var adapter = new TestAdapter();
            adapter.Driver.Entity = _ => new DirectoryUser { DistinguishedName = "CN=Jo,DC=corp,DC=test" };
            adapter.Driver.Client.MemberGroupIds = new[] { "S-1-5-21-7", "S-1-5-21-8" };

            var ids = await ((IDirectoryAdapter)adapter).GetGroupIdsMembershipAsync("S-1-5-21-1@corp.test", new[] { "S-1-5-21-8@corp.test", "S-1-5-21-6@corp.test" });

            Assert.Equal(new[] { "S-1-5-21-8@corp.test" }, ids);
            Assert.Empty(await adapter.GetGroupIdsMembershipAsync("S-1-5-21-1@corp.test", Array.Empty<string>()));

            adapter.Driver.Entity = _ => new DirectoryUser();
            await Assert.ThrowsAsync<ArgumentException>(() => adapter.GetGroupIdsMembershipAsync("S-1-5-21-1@corp.test", new[] { "S-1-5-21-8@corp.test" }));
        }

        [Fact]
        public async Task BulkResolveByName_QueriesEachDomainOnceAndSkipsFailingOnes()
        {
            var adapter = new TestAdapter();
            await ((IDirectoryAdapterConfiguration)adapter).InitializeAsync(Configuration);
            adapter.Driver.Map = domain => domain == "bad"
                ? throw new DirectoryAdapterException(DirectoryAdapterErrorCode.LdapConnectionCreationFailed)
                : new Dictionary<string, DirectoryEntity> { ["CORP\\a"] = new DirectoryGroup { Name = "a" } };

            var result = await adapter.BulkResolveByNameAsync(new[] { "CORP%5Ca", "CORP\\b", "c@bad", "d" }, DirectoryEntityType.Group);

            Assert.Equal(new[] { "CORP\\a" }, result.Keys);
            Assert.Equal(new[] { "CORP", "bad", "corp.test" }, adapter.Driver.Calls.Select(c => c.Domain).OrderBy(d => d, StringComparer.Ordinal));
            Assert.Contains(adapter.Driver.Calls, c => c.Domain == "CORP" && c.Filter == "(&(objectCategory=group)(|(sAMAccountName=a)(sAMAccountName=b)))");
            await Assert.ThrowsAsync<ArgumentException>(() => adapter.BulkResolveByNameAsync(new[] { "" }, DirectoryEntityType.Group));
        }

        [Fact]
        public void FiltersAndNames_EscapeValuesAndReadSidsAndDns()
        {
            Assert.Equal("(&(objectCategory=group)(|(sAMAccountName=a\\2a\\28b*)(name=a\\2a\\28b*)))", LdapFilterBuilder.BuildSearchFilter("a*(b", DirectorySourceFilter.Group));
            Assert.Equal(string.Empty, LdapFilterBuilder.BuildSearchFilter("a", DirectorySourceFilter.None));

            var sid = new byte[] { 1, 5, 0, 0, 0, 0, 0, 5, 21, 0, 0, 0, 1, 0, 0, 0, 2, 0, 0, 0, 3, 0, 0, 0, 0xF4, 1, 0, 0 };
            Assert.Equal("S-1-5-21-1-2-3-500", sid.ConvertSidToStringSid());
            Assert.Equal("corp.test", "CN=Jo,OU=Staff,DC=corp,DC=test".GetDomainFromDN());
            Assert.Equal(("corp.test", "jo", "jo@corp.test"), LdapUtils.GetDomainSidSamAccount("jo@corp.test"));
            Assert.Equal(("", "", "a\\b\\c"), LdapUtils.GetDomainSidSamAccount("a\\b\\c"));
        }
    }
}
