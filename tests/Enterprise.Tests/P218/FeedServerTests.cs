using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using NuGet.Packaging;
using NuGet.Versioning;
using UiPath.Orchestrator.NuGet3.Protocol;
using UiPath.Orchestrator.NuGet3.Server;
using UiPath.Orchestrator.Packages;
using Xunit;

namespace Enterprise.Tests.P218
{
    public class FeedServerTests
    {
        [Fact]
        public async Task Pushed_packages_are_served_as_registrations_versions_content_and_manifest()
        {
            using var host = new FeedServerHost();
            host.AddFeed("main");
            var feed = await host.Request(() => host.Service.FindFeedAsync("acme", "main"));
            var protocol = host.Protocol(feed);

            await protocol.PushAsync(null, FeedServerHost.Nupkg("Contoso.Tools", "1.10.0"));
            await protocol.PushAsync(null, FeedServerHost.Nupkg("Contoso.Tools", "1.9.0"));

            var index = await host.Request(() => protocol.GetRegistrationIndexAsync("contoso.tools"));
            var page = Assert.Single(index.Items);
            Assert.Equal(2, index.Count);
            Assert.Equal(new[] { "1.9.0", "1.10.0" }, page.Items.Select(x => x.CatalogEntry.Version.ToNormalizedString()));
            Assert.Equal("1.9.0", page.Lower.ToNormalizedString());
            Assert.Equal("1.10.0", page.Upper.ToNormalizedString());
            Assert.Equal("http://feeds.test/acme/main/registration/contoso.tools/page/1.9.0/1.10.0.json", page.PageUrl);
            var entry = page.Items[1].CatalogEntry;
            Assert.Equal("Contoso.Tools", entry.PackageId);
            Assert.Equal("Ann,Bob", entry.Authors);
            var group = Assert.Single(entry.DependencyGroups);
            Assert.Equal("net8.0", group.TargetFramework);
            Assert.Equal("Other.Lib", Assert.Single(group.Dependencies).Id);
            Assert.Equal(new Uri("http://feeds.test/acme/main/flatcontainer/contoso.tools/1.10.0/contoso.tools.1.10.0.nupkg"), entry.PackageContent);

            var bounded = await host.Request(() => protocol.GetRegistrationPageAsync("contoso.tools", NuGetVersion.Parse("1.0.0"), NuGetVersion.Parse("1.9.5")));
            Assert.Equal(("1.9.0", "1.10.0"), (bounded.Lower.ToNormalizedString(), bounded.Upper.ToNormalizedString()));
            Assert.Equal("1.9.0", Assert.Single(bounded.Items).CatalogEntry.Version.ToNormalizedString());

            var leaf = await host.Request(() => protocol.GetRegistrationLeafAsync("contoso.tools", NuGetVersion.Parse("1.9.0")));
            Assert.True(leaf.Listed);
            Assert.Equal("http://feeds.test/acme/main/registration/contoso.tools/1.9.0.json", leaf.RegistrationLeafUrl);

            var versions = await host.Request(() => protocol.GetVersionsAsync("contoso.tools"));
            Assert.Equal(new[] { "1.10.0", "1.9.0" }, versions.Versions.Select(x => x.ToNormalizedString()));

            Assert.True(await host.Request(() => protocol.ExistsAsync("Contoso.Tools", NuGetVersion.Parse("1.9.0"))));
            using (var content = await host.Request(() => protocol.GetContentStreamAsync("Contoso.Tools", NuGetVersion.Parse("1.9.0"), true)))
            using (var reader = new PackageArchiveReader(content))
            {
                Assert.Equal("1.9.0", reader.GetIdentity().Version.ToNormalizedString());
            }

            using (var manifest = await host.Request(() => protocol.GetManifestStreamAsync("Contoso.Tools", NuGetVersion.Parse("1.10.0"))))
            {
                Assert.Equal("Contoso.Tools", Manifest.ReadFrom(manifest, false).Metadata.Id);
            }

            // The content lies in the tenant's bucket, under the feed's name and the package id.
            Assert.Contains("acme-key:main/Contoso.Tools/Contoso.Tools.1.9.0.nupkg", host.Objects.Items.Keys);
            Assert.All(host.Locks, x => Assert.Equal(feed.Id.ToString("n") + "__contoso.tools", x));
        }

        private static async Task<(FeedServerHost, InternalFeedInfo, ServerJsonProtocol)> FeedWith(Action<InternalFeedInfo> configure, params (string Id, string Version)[] packages)
        {
            var host = new FeedServerHost();
            var feed = host.AddFeed("main", configure: configure);
            var protocol = host.Protocol(feed);
            foreach (var (id, version) in packages)
                await protocol.PushAsync(null, FeedServerHost.Nupkg(id, version));
            return (host, feed, protocol);
        }

        [Fact]
        public async Task Search_groups_versions_by_package_and_follows_the_prerelease_and_semver2_options()
        {
            var (host, feed, protocol) = await FeedWith(null, ("Alpha", "1.0.0"), ("Alpha", "2.0.0-beta"), ("Beta", "1.0.0"), ("Gamma", "3.0.0-rc.1"));
            using var _ = host;

            var all = await host.Request(() => protocol.SearchAsync(new SearchOptions { IncludePrerelease = true, IncludeSemVer2 = true }));
            Assert.Equal(3, all.TotalHits);
            var alpha = all.Data.Single(x => x.Id == "Alpha");
            Assert.Equal("2.0.0-beta", alpha.Version.ToNormalizedString());
            Assert.Equal(new[] { "2.0.0-beta", "1.0.0" }, alpha.Versions.Select(x => x.Version.ToNormalizedString()));
            Assert.Equal(new[] { "Ann", "Bob" }, alpha.Authors);
            Assert.Equal("http://feeds.test/acme/main/registration/", all.Context.Base);

            // Without options: stable SemVer1 versions only, so Gamma drops out and Alpha keeps 1.0.0.
            var stable = await host.Request(() => protocol.SearchAsync());
            Assert.Equal(2, stable.TotalHits);
            Assert.Equal(new[] { "1.0.0" }, stable.Data.Single(x => x.Id == "Alpha").Versions.Select(x => x.Version.ToNormalizedString()));

            // The client's search takes the latest version of each package from the stored flags.
            var client = host.Service.CreateInternalClient(feed);
            var latest = await host.Request(() => client.SearchAsync(new SearchOptions { IncludePrerelease = true, IncludeSemVer2 = false }));
            Assert.Equal(new[] { "Alpha 2.0.0-beta", "Beta 1.0.0" }, latest.Items.Select(x => x.Id + " " + x.Version.ToNormalizedString()));
            var paged = await host.Request(() => client.SearchAsync(new SearchOptions { QueryText = "A", Skip = 1, Take = 1, IncludePrerelease = true, IncludeSemVer2 = true }));
            Assert.Equal(3, paged.TotalCount);
            Assert.Equal("Beta", Assert.Single(paged.Items).Id);
        }

        [Fact]
        public async Task Delete_unlists_unless_the_feed_allows_deletion_and_relist_lists_again()
        {
            var (host, feed, protocol) = await FeedWith(null, ("Alpha", "1.0.0"), ("Alpha", "1.1.0"));
            using var _ = host;
            var client = host.Service.CreateInternalClient(feed);

            await host.Request(() => protocol.DeleteAsync(null, "Alpha", NuGetVersion.Parse("1.1.0")));
            var leaf = await host.Request(() => protocol.GetRegistrationLeafAsync("alpha", NuGetVersion.Parse("1.1.0")));
            Assert.False(leaf.Listed);
            Assert.Equal(new DateTime(1900, 1, 1), leaf.Published);
            Assert.Equal("1.0.0", (await host.Request(() => client.GetLatestVersionAsync("Alpha"))).ToNormalizedString());
            Assert.Equal(2, (await host.Request(() => protocol.GetRegistrationIndexAsync("alpha"))).Count);

            await host.Request(() => protocol.RelistAsync(null, "Alpha", NuGetVersion.Parse("1.1.0")));
            Assert.True((await host.Request(() => protocol.GetRegistrationLeafAsync("alpha", NuGetVersion.Parse("1.1.0")))).Listed);
            Assert.Equal("1.1.0", (await host.Request(() => client.GetLatestVersionAsync("Alpha"))).ToNormalizedString());

            var missing = await Assert.ThrowsAsync<NuGetProtocolException>(() => host.Request(() => protocol.RelistAsync(null, "Alpha", NuGetVersion.Parse("9.0.0"))));
            Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);

            feed.AllowPackageDeletion = true;
            await host.Request(() => protocol.DeleteAsync(null, "Alpha", NuGetVersion.Parse("1.1.0")));
            Assert.DoesNotContain(host.Objects.Items.Keys, x => x.EndsWith("Alpha.1.1.0.nupkg"));
            Assert.Equal(new[] { "1.0.0" }, (await host.Request(() => protocol.GetVersionsAsync("alpha"))).Versions.Select(x => x.ToNormalizedString()));
            Assert.Equal("1.0.0", (await host.Request(() => client.GetLatestVersionAsync("Alpha"))).ToNormalizedString());
            await host.Request(() => protocol.DeleteAsync(null, "Alpha", NuGetVersion.Parse("1.0.0")));
            var gone = await Assert.ThrowsAsync<NuGetProtocolException>(() => host.Request(() => protocol.GetVersionsAsync("alpha")));
            Assert.Equal(HttpStatusCode.NotFound, gone.StatusCode);
        }

        [Fact]
        public async Task Reads_need_their_permission_and_writes_take_the_feed_key_in_its_place()
        {
            var (host, feed, protocol) = await FeedWith(f => f.ApiKey = "Secret", ("Alpha", "1.0.0"));
            using var _ = host;
            host.Permissions.Granted.Clear();
            host.Permissions.Granted.Add(FeedPermission.Metadata);

            Assert.Equal(1, (await host.Request(() => protocol.GetRegistrationIndexAsync("alpha"))).Count);
            await host.Request(() => protocol.SearchAsync());
            Assert.Contains((FeedPermission.Metadata, (string)null), host.Permissions.Asked);
            // The manifest is read from the content, so it also needs the download permission.
            var manifest = await Assert.ThrowsAsync<NuGetProtocolException>(() => host.Request(() => protocol.GetManifestStreamAsync("Alpha", NuGetVersion.Parse("1.0.0"))));
            Assert.Equal(HttpStatusCode.Unauthorized, manifest.StatusCode);

            await protocol.PushAsync("Secret", FeedServerHost.Nupkg("Alpha", "2.0.0"));
            var wrongCase = await Assert.ThrowsAsync<NuGetProtocolException>(() => protocol.PushAsync("secret", FeedServerHost.Nupkg("Alpha", "3.0.0")));
            Assert.Equal(HttpStatusCode.Unauthorized, wrongCase.StatusCode);
            await Assert.ThrowsAsync<NuGetProtocolException>(() => host.Request(() => protocol.DeleteAsync(null, "Alpha", NuGetVersion.Parse("2.0.0"))));
            await host.Request(() => protocol.DeleteAsync("Secret", "Alpha", NuGetVersion.Parse("2.0.0")));
            Assert.False((await host.Request(() => protocol.GetRegistrationLeafAsync("alpha", NuGetVersion.Parse("2.0.0")))).Listed);
        }

        [Fact]
        public async Task Push_refuses_repeats_and_bad_packages_and_leaves_no_content_behind()
        {
            var (host, feed, protocol) = await FeedWith(null, ("Alpha", "1.0.0"));
            using var _ = host;
            var stored = host.Objects.Items.Count;

            var repeat = await Assert.ThrowsAsync<NuGetProtocolException>(() => protocol.PushAsync(null, FeedServerHost.Nupkg("ALPHA", "1.0.0")));
            Assert.Equal(HttpStatusCode.Conflict, repeat.StatusCode);
            feed.AllowPackageOverwrites = true;
            await Assert.ThrowsAsync<NotSupportedException>(() => protocol.PushAsync(null, FeedServerHost.Nupkg("Alpha", "1.0.0")));

            var invalid = await Assert.ThrowsAsync<NuGetProtocolException>(() => protocol.PushAsync(null, new MemoryStream(new byte[] { 1, 2, 3 })));
            Assert.Equal(HttpStatusCode.BadRequest, invalid.StatusCode);
            await Assert.ThrowsAsync<ArgumentException>(() => protocol.PushAsync(null, new UnseekableStream(FeedServerHost.Nupkg("Alpha", "2.0.0"))));

            // A writer that got in first: the definition is refused and the stored content removed.
            host.Definitions.InsertsConflict = true;
            var race = await Assert.ThrowsAsync<NuGetProtocolException>(() => protocol.PushAsync(null, FeedServerHost.Nupkg("Alpha", "2.0.0")));
            Assert.Equal(HttpStatusCode.Conflict, race.StatusCode);
            Assert.Equal(stored, host.Objects.Items.Count);
        }

        private sealed class UnseekableStream : MemoryStream
        {
            public UnseekableStream(MemoryStream inner) : base(inner.ToArray()) { }
            public override bool CanSeek => false;
        }

        [Fact]
        public async Task Push_stores_the_size_and_hash_of_the_package_where_the_feed_asks_for_them()
        {
            var (host, feed, protocol) = await FeedWith(f => f.ComputePackageHash = true);
            using var _ = host;
            var package = FeedServerHost.Nupkg("Alpha", "1.0.0+build.5", withDependency: false);
            var bytes = package.ToArray();

            await protocol.PushAsync(null, package);

            var row = Assert.Single(host.Definitions.Rows);
            Assert.Equal(bytes.Length, row.PackageSize);
            Assert.Equal("SHA512", row.PackageHashAlgorithm);
            Assert.Equal(Convert.ToBase64String(System.Security.Cryptography.SHA512.HashData(bytes)), row.PackageHash);
            Assert.True(row.IsSemVer2);
            Assert.Equal("1.0.0+build.5", row.Version);
            Assert.Equal("1.0.0", row.NormalizedVersion);
            Assert.Equal(feed.Tenant.Id, row.TenantId);
            Assert.Equal(string.Empty, row.Dependencies);
        }

        [Fact]
        public async Task The_internal_client_answers_latest_versions_pages_metadata_and_counts()
        {
            var (host, feed, protocol) = await FeedWith(null, ("Alpha", "1.0.0"), ("Alpha", "1.2.0"), ("Alpha", "1.1.0"), ("Beta", "1.0.0-rc"));
            using var _ = host;
            // The feed factory that the module registers makes the feed's client.
            var created = await host.Request(() => host.Feeds.GetFeedAsync(feed.Id));
            Assert.Same(feed, created.FeedInfo);
            var client = host.Ioc.Resolve<InternalNuGetClientFactory>().Create(feed);

            var latest = await host.Request(() => client.GetLatestVersionsAsync(new[] { "ALPHA", "Missing", "missing", "Beta" }, includePrerelease: false));
            Assert.Equal("1.2.0", latest["alpha"].ToNormalizedString());
            Assert.Null(latest["Missing"]);
            Assert.Null(latest["Beta"]);
            Assert.Equal(3, latest.Count);

            var page = await host.Request(() => client.GetMetadataAsync("Alpha", new PackageVersionsFilter { Skip = 1, Take = 1 }));
            Assert.Equal(3, page.TotalCount);
            Assert.Equal("1.1.0", Assert.Single(page.Items).Version.ToNormalizedString());
            Assert.Null(await host.Request(() => client.GetMetadataAsync("Alpha", NuGetVersion.Parse("5.0.0"))));
            var one = await host.Request(() => client.GetMetadataAsync("alpha", NuGetVersion.Parse("1.1.0")));
            Assert.Equal(new Uri("https://example.com/Alpha"), one.ProjectUrl);
            Assert.Equal(4, await host.Request(() => client.CountAsync()));
            Assert.Equal(3, Assert.IsAssignableFrom<IQueryable<UiPath.Orchestrator.Packages.Storage.UiPackageDefinition>>(client.GetRawQuery("ALPHA")).Count());

            // With a version the package exists only while its content does.
            host.Objects.Items.Clear();
            Assert.True(await host.Request(() => client.ExistsAsync("Alpha")));
            Assert.False(await host.Request(() => client.ExistsAsync("Alpha", NuGetVersion.Parse("1.0.0"))));
            var notFound = await Assert.ThrowsAsync<NuGetProtocolException>(() => host.Request(() => client.GetContentStreamAsync("Alpha", NuGetVersion.Parse("7.0.0"))));
            Assert.Equal(HttpStatusCode.NotFound, notFound.StatusCode);
        }

        [Fact]
        public async Task Feeds_are_found_by_tenant_and_the_shared_name_stands_for_the_host()
        {
            using var host = new FeedServerHost();
            var hostFeed = host.AddFeed("libraries", tenantId: null);
            var tenantFeed = host.AddFeed("libraries");
            var service = host.Service;

            Assert.Same(hostFeed, await host.Request(() => service.FindFeedAsync("_SHARED", "libraries")));
            Assert.Same(tenantFeed, await host.Request(() => service.FindFeedAsync("acme", "libraries")));
            Assert.Same(tenantFeed, await host.Request(() => service.FindFeedAsync(1, "libraries")));
            Assert.Same(hostFeed, await host.Request(() => service.GetFeedAsync(hostFeed.Id)));
            Assert.Null(await host.Request(() => service.FindFeedAsync("acme", "other")));
            Assert.Throws<ArgumentNullException>(() => service.CreateInternalClient(null));
            Assert.Throws<ArgumentNullException>(() => service.CreateServerProtocol(tenantFeed, null));

            // A host feed's content goes to the host's bucket.
            await host.Protocol(hostFeed).PushAsync(null, FeedServerHost.Nupkg("Alpha", "1.0.0"));
            Assert.Contains("host:libraries/Alpha/Alpha.1.0.0.nupkg", host.Objects.Items.Keys);
        }
    }
}
