using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;
using UiPath.IdentityServer.Directory.Abstractions.Interfaces;
using UiPath.IdentityServer.Directory.Active;
using UiPath.IdentityServer.Directory.Interfaces;
using UiPath.Platform.Logging.Abstractions;
using Xunit;

namespace Enterprise.Tests.P166
{
    // No domain controller can be reached here (the directory services throw off Windows), so the
    // client's own rules and error paths are what these tests follow.
    public class ActiveDirectoryClientTests
    {
        private sealed class MemoryDirectoryCache<T> : IDirectoryCache<T> where T : class
        {
            public readonly ConcurrentDictionary<string, T> Values = new();

            public Task<T> GetAsync(string key, CancellationToken token = default)
                => Task.FromResult(Values.TryGetValue(key, out var value) ? value : null);

            public Task SetAsync(string key, T value, TimeSpan expiration, CancellationToken token = default)
            {
                Values[key] = value;
                return Task.CompletedTask;
            }
        }

        private sealed class NameResolver : IDomainResolver
        {
            public string Resolve(string name) => name.Split('.')[0].ToUpperInvariant();
        }

        private static readonly IUiPathLogger Logger = new UiPathLogger<ActiveDirectoryClient>(NullLoggerFactory.Instance);

        private static ActiveDirectoryClient CreateClient(ActiveDirectoryAdapterSettings settings, MemoryDirectoryCache<IEnumerable<DirectoryScope>> domains = null)
            => new(Logger, settings, domains ?? new MemoryDirectoryCache<IEnumerable<DirectoryScope>>(), new MemoryDirectoryCache<IEnumerable<DirectoryGroup>>());

        [Fact]
        public async Task Search_ShorterThanMinimum_GivesNothingWithoutTheDirectory()
        {
            var client = CreateClient(new ActiveDirectoryAdapterSettings { SearchInputMinimumLength = 3 });

            Assert.Empty(await client.SearchAsync("corp.local", "jo", 10, SearchContext.Users));
        }

        [Fact]
        public async Task DirectoryFailures_BecomeAdapterErrorsWithTheirCodes()
        {
            var client = CreateClient(new ActiveDirectoryAdapterSettings { SearchInputMinimumLength = 1 });
            var id = new DirectoryIdentifier { Domain = "corp.local", Value = "S-1-5-21-1-2-3-1104" };

            var search = await Assert.ThrowsAsync<DirectoryAdapterException>(() => client.SearchAsync("corp.local", "john", 10, SearchContext.All));
            Assert.Equal(DirectoryAdapterErrorCode.SearchError, search.ErrorCode);
            Assert.NotNull(search.InnerException);

            var user = await Assert.ThrowsAsync<DirectoryAdapterException>(() => client.GetUserAsync(id));
            Assert.Equal(DirectoryAdapterErrorCode.RetrieveUserError, user.ErrorCode);

            var group = await Assert.ThrowsAsync<DirectoryAdapterException>(() => client.GetGroupAsync(new DirectoryName { Domain = "corp.local", Value = "admins" }));
            Assert.Equal(DirectoryAdapterErrorCode.RetrieveGroupError, group.ErrorCode);

            var groups = await Assert.ThrowsAsync<DirectoryAdapterException>(() => client.GetUserGroupsAsync(id));
            Assert.Equal(DirectoryAdapterErrorCode.RetrieveGroupError, groups.ErrorCode);
        }

        [Fact]
        public async Task Scopes_CachedListIsReturned_UncachedFailureIsASearchError()
        {
            var cache = new MemoryDirectoryCache<IEnumerable<DirectoryScope>>();
            var cached = new[] { DirectoryScope.Create("corp.local", new NameResolver()) };
            cache.Values["ada:d"] = cached;
            var client = CreateClient(new ActiveDirectoryAdapterSettings { CacheExpirationTimeSeconds = 60 }, cache);

            var scopes = await client.GetScopesAsync("corp.local", new NameResolver(), null, CancellationToken.None);
            Assert.Same(cached, scopes);
            Assert.Equal("CORP", scopes.Single().DisplayName);

            var uncached = CreateClient(new ActiveDirectoryAdapterSettings { CacheExpirationTimeSeconds = 0 }, cache);
            var error = await Assert.ThrowsAsync<DirectoryAdapterException>(() => uncached.GetScopesAsync("corp.local", new NameResolver(), null, CancellationToken.None));
            Assert.Equal(DirectoryAdapterErrorCode.SearchError, error.ErrorCode);
        }

        [Fact]
        public void ConfiguredDomain_EmptyOrUnreachable_IsNull()
        {
            var client = CreateClient(new ActiveDirectoryAdapterSettings());

            Assert.Null(client.GetConfiguredDomain("", new NameResolver()));
            Assert.Null(client.GetConfiguredDomain("corp.local", new NameResolver()));
            Assert.Null(new ActiveDirectoryDomainResolver(Logger).Resolve("corp.local"));
        }

        [Fact]
        public void Helper_SplitsDomainAndAccountNames()
        {
            Assert.Equal(("CORP", "john"), ActiveDirectoryHelper.SeparateDomain(@"CORP\john"));
            Assert.Equal(("corp.local", "john"), ActiveDirectoryHelper.SeparateDomain("john@corp.local"));
            Assert.Throws<ArgumentException>(() => ActiveDirectoryHelper.SeparateDomain("john"));
            Assert.Throws<ArgumentException>(() => ActiveDirectoryHelper.SeparateDomain(@"a\b\c"));

            Assert.Equal(("c", @"a\b"), ActiveDirectoryHelper.GetDomainSidSamAccountBackSlashOrAtSign(@"a\b@c"));
            Assert.Equal(("", "john"), ActiveDirectoryHelper.GetDomainSidSamAccountBackSlashOrAtSign("john"));
            Assert.Equal(("", "john@corp"), ActiveDirectoryHelper.GetDomainSidSamAccountBackSlash("john@corp"));
            Assert.Equal("S-1-5@corp.local", ActiveDirectoryHelper.AddDomainToName("CORP.Local", "S-1-5"));
        }

        private sealed class ThrowingItems : System.Collections.IEnumerable, System.Collections.IEnumerator
        {
            private readonly object[] _items = { "a", null, 1, "b" };
            private int _index = -1;

            public System.Collections.IEnumerator GetEnumerator() => this;
            public bool MoveNext() => ++_index < _items.Length;
            public object Current => _items[_index] ?? throw new InvalidOperationException("unreadable entry");
            public void Reset() => _index = -1;
        }

        [Fact]
        public void SafeEnumerable_SkipsItemsThatThrowAndOtherTypes()
        {
            Assert.Equal(new[] { "a", "b" }, new ThrowingItems().AsSafeEnumerable<string>(Logger).ToArray());
        }
    }
}
