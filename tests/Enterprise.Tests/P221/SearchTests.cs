using System;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.PackageExplorer.Core.Models;
using UiPath.PackageExplorer.Core.Models.Interfaces;
using UiPath.PackageExplorer.Core.Services;
using UiPath.Shared;
using UiPath.Studio.App.PackageExplorer;
using Xunit;

namespace Enterprise.Tests.P221
{
    public class SearchTests
    {
        private static StaticFeedServer StaticFeed()
        {
            var server = new StaticFeedServer();
            server.AddStaticFeed(("Alpha.Tools", "Alpha Tools", new[] { "1.5.0", "2.0.0-beta" }, true),
                                 ("Beta.Lib", "Beta Lib", new[] { "1.0.0" }, false),
                                 ("Gamma.Pre", "Gamma Pre", new[] { "0.1.0-alpha" }, false));
            return server;
        }

        private static string LocalFeed(TempFolder temp)
        {
            var folder = temp.Sub("feed");
            Nupkg.Make(folder, "Alpha.Tools", "1.0.0", authors: "Ann", requireLicenseAcceptance: true, dependencies: ("Beta.Lib", "[1.0.0, 2.0.0)"));
            Nupkg.Make(folder, "Alpha.Tools", "2.0.0", framework: "net6.0");
            Nupkg.Make(folder, "Alpha.Tools", "3.0.0-beta");
            Nupkg.Make(folder, "Beta.Lib", "1.0.0");
            return folder;
        }

        [Fact]
        public async Task A_local_feed_gives_package_details_versions_for_the_framework_and_search_results()
        {
            using var temp = new TempFolder();
            using var search = new SingleFeedSearchService(LocalFeed(temp), null, "local");

            var details = await search.GetPackageDetailsAsync("alpha.tools", TargetFramework.Legacy, "1.0.0", CancellationToken.None);
            Assert.Equal(("Alpha.Tools", "Ann", true), (details.Id, details.Author, details.RequireLicenseAcceptance));
            Assert.Equal(("Beta.Lib", "1.0.0", "2.0.0"), details.Dependencies.Select(d => (d.Id, d.MinVersion, d.MaxVersion)).Single());
            Assert.Null(await search.GetPackageDetailsAsync("Alpha.Tools", null, "9.9.9", CancellationToken.None));

            var legacy = await search.GetPackageVersionsAsync("Alpha.Tools", TargetFramework.Legacy, true, CancellationToken.None);
            var portable = await search.GetPackageVersionsAsync("Alpha.Tools", TargetFramework.Portable, true, CancellationToken.None);
            Assert.Equal(new[] { "3.0.0-beta", "1.0.0" }, legacy.Select(p => p.Version));
            Assert.Equal(new[] { "2.0.0" }, portable.Select(p => p.Version));

            var found = await search.SearchAsync(new FeedSearchParams { SearchTerm = "Beta", Take = 10 }, CancellationToken.None);
            Assert.Null(found.Error);
            Assert.Equal(new[] { "Beta.Lib" }, found.Packages.Select(p => p.Id));
        }

        [Fact]
        public async Task A_static_feed_is_searched_from_its_catalog_with_stable_versions_unless_prerelease_is_asked()
        {
            using var server = StaticFeed();
            using var search = new StaticFeedSearchService(server.Source, null, "static");

            var stable = await search.SearchAsync(new FeedSearchParams { SearchSessionId = Guid.NewGuid(), Take = 10 }, CancellationToken.None);
            var all = await search.SearchAsync(new FeedSearchParams { SearchSessionId = Guid.NewGuid(), Take = 10, IncludePrerelease = true }, CancellationToken.None);
            var byTerm = await search.SearchAsync(new FeedSearchParams { SearchSessionId = Guid.NewGuid(), Take = 10, SearchTerm = "LIB" }, CancellationToken.None);

            Assert.Null(stable.Error);
            Assert.Equal(new[] { "Alpha.Tools 1.5.0", "Beta.Lib 1.0.0" }, stable.Packages.Select(p => $"{p.Id} {p.Version}").OrderBy(s => s));
            Assert.Equal(new[] { "Alpha.Tools 2.0.0-beta", "Beta.Lib 1.0.0", "Gamma.Pre 0.1.0-alpha" }, all.Packages.Select(p => $"{p.Id} {p.Version}").OrderBy(s => s));
            Assert.Equal(new[] { "Beta.Lib" }, byTerm.Packages.Select(p => p.Id));

            var versions = await search.GetPackageVersionsAsync("Alpha.Tools", null, true, CancellationToken.None);
            Assert.Equal(new[] { "2.0.0-beta", "1.5.0" }, versions.Select(p => p.Version));
            var details = await search.GetPackageDetailsAsync("alpha.tools", null, "1.5.0", CancellationToken.None);
            Assert.True(details.RequireLicenseAcceptance);
        }

        [Fact]
        public async Task A_static_feed_session_ends_after_a_short_page_and_the_catalog_reloads_only_when_its_etag_changes()
        {
            using var server = StaticFeed();
            using var search = new StaticFeedSearchService(server.Source, null, "static");
            var session = Guid.NewGuid();

            var first = await search.SearchAsync(new FeedSearchParams { SearchSessionId = session, Take = 2, IncludePrerelease = true }, CancellationToken.None);
            var second = await search.SearchAsync(new FeedSearchParams { SearchSessionId = session, Skip = 2, Take = 2, IncludePrerelease = true }, CancellationToken.None);
            var third = await search.SearchAsync(new FeedSearchParams { SearchSessionId = session, Skip = 4, Take = 2, IncludePrerelease = true }, CancellationToken.None);
            Assert.Equal((2, 1), (first.Packages.Count, second.Packages.Count));
            Assert.Same(PackagesSearchResult.Empty, third);
            Assert.Equal(1, server.HitCount("GET /search/query"));

            await search.SearchAsync(new FeedSearchParams { SearchSessionId = Guid.NewGuid(), Take = 2 }, CancellationToken.None);
            Assert.Equal(1, server.HitCount("GET /search/query"));

            server.ETag = "\"2\"";
            await search.SearchAsync(new FeedSearchParams { SearchSessionId = Guid.NewGuid(), Take = 2 }, CancellationToken.None);
            Assert.Equal(2, server.HitCount("GET /search/query"));
        }

        [Fact]
        public async Task A_static_feed_without_its_catalog_reports_the_error_with_the_feed_name()
        {
            using var server = StaticFeed();
            server.Files.TryRemove("/sleet.packageindex.json", out _);
            using var search = new StaticFeedSearchService(server.Source, null, "static");

            var result = await search.SearchAsync(new FeedSearchParams { SearchSessionId = Guid.NewGuid(), Take = 10 }, CancellationToken.None);

            Assert.NotNull(result.Error);
            Assert.Equal("static", result.FeedName);
            Assert.Empty(result.Packages);
        }

        [Fact]
        public async Task A_static_feed_refresh_that_failed_is_tried_again_in_the_same_session()
        {
            using var server = StaticFeed();
            var catalog = server.Files["/sleet.packageindex.json"];
            server.Files.TryRemove("/sleet.packageindex.json", out _);
            using var search = new StaticFeedSearchService(server.Source, null, "static");
            var session = Guid.NewGuid();

            var failed = await search.SearchAsync(new FeedSearchParams { SearchSessionId = session, Take = 10 }, CancellationToken.None);
            server.Files["/sleet.packageindex.json"] = catalog;
            var retried = await search.SearchAsync(new FeedSearchParams { SearchSessionId = session, Take = 10 }, CancellationToken.None);

            Assert.NotNull(failed.Error);
            Assert.Null(retried.Error);
            Assert.Equal(2, retried.Packages.Count);
        }

        [Fact]
        public async Task Capabilities_are_detected_once_per_new_feed_when_local_pagination_is_on()
        {
            using var temp = new TempFolder();
            using var server = StaticFeed();
            server.Files["/plain/index.json"] = server.Files["/index.json"];
            var user = temp.Sub("user");
            FeedsTests.WriteConfig(user, new[] { ("Static", server.Source), ("Plain", server.BaseUrl + "plain/index.json"), ("Local", LocalFeed(temp)) });
            var feedService = new FeedService(FeedsTests.Persistence(user));
            var profile = new TestProfile();
            profile.Flags.Add("EnableLocalPagination");
            var capabilities = new FeedSearchCapabilityService(feedService, profile);
            var changes = 0;
            capabilities.CapabilitiesChanged += (_, _) => changes++;

            var feeds = feedService.GetAllEnabled().ToDictionary(f => f.Name);
            await capabilities.WaitForDetectionAsync();

            Assert.True((await capabilities.GetCapabilitiesAsync(feeds["Static"])).RequiresLocalCatalogSearch);
            Assert.False((await capabilities.GetCapabilitiesAsync(feeds["Plain"])).RequiresLocalCatalogSearch);
            Assert.True(capabilities.TryGetCapabilities(feeds["Local"], out var local));
            Assert.False(local.RequiresLocalCatalogSearch);
            Assert.Equal(1, changes);
            Assert.Equal(1, server.HitCount("HEAD /sleet.packageindex.json"));

            feedService.Save(feeds.Values.ToList());
            await capabilities.WaitForDetectionAsync();
            Assert.Equal(1, changes);
            Assert.Equal(1, server.HitCount("HEAD /sleet.packageindex.json"));

            var off = new FeedSearchCapabilityService(feedService, new TestProfile());
            Assert.True(off.TryGetCapabilities(feeds["Static"], out var defaults));
            Assert.False(defaults.RequiresLocalCatalogSearch);
        }

        [Fact]
        public async Task The_search_index_keeps_a_service_per_feed_and_looks_packages_up_in_every_enabled_feed()
        {
            using var temp = new TempFolder();
            using var server = StaticFeed();
            var user = temp.Sub("user");
            FeedsTests.WriteConfig(user, new[] { ("Static", server.Source), ("Local", LocalFeed(temp)) });
            var feedService = new FeedService(FeedsTests.Persistence(user));
            var profile = new TestProfile();
            profile.Flags.Add("EnableLocalPagination");
            var capabilities = new FeedSearchCapabilityService(feedService, profile);
            var index = new SearchServiceIndex(feedService, capabilities);
            var feeds = feedService.GetAllEnabled().ToDictionary(f => f.Name);
            await capabilities.WaitForDetectionAsync();

            var staticSearch = index.GetSearchService(feeds["Static"]);
            Assert.IsType<StaticFeedSearchService>(staticSearch);
            Assert.IsType<SingleFeedSearchService>(index.GetSearchService(feeds["Local"]));
            Assert.Same(staticSearch, index.GetSearchService(feeds["Static"]));
            var withCredential = new Feed("Static", server.Source, true, false, false, false, true, new BasicAuthCredential("u", "p", true));
            Assert.NotSame(staticSearch, index.GetSearchService(withCredential));

            var allFeeds = index.GetAllDependenciesSearchService();
            Assert.Equal("Alpha.Tools", (await allFeeds.GetPackageDetailsAsync("Alpha.Tools", null, "1.5.0", CancellationToken.None)).Id);
            Assert.Equal("Ann", (await allFeeds.GetPackageDetailsAsync("Alpha.Tools", null, "1.0.0", CancellationToken.None)).Author);
            Assert.Null(await allFeeds.GetPackageDetailsAsync("Alpha.Tools", null, "7.0.0", CancellationToken.None));
        }
    }
}
