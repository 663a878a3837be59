using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using NuGet.Packaging;
using NuGet.Versioning;
using UiPath.Orchestrator.NuGet3.Protocol;
using UiPath.Orchestrator.NuGet3.Server;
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
    }
}
