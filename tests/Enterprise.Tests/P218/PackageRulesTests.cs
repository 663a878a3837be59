using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NuGet.Frameworks;
using NuGet.Packaging;
using NuGet.Packaging.Core;
using NuGet.Protocol;
using NuGet.Versioning;
using UiPath.Orchestrator.NuGet3.Protocol;
using UiPath.Orchestrator.NuGet3.Protocol.JsonApi;
using UiPath.Orchestrator.NuGet3.Server;
using Xunit;

namespace Enterprise.Tests.P218
{
    public class PackageRulesTests
    {
        [Fact]
        public void Dependencies_flatten_to_text_and_come_back_grouped_by_framework()
        {
            var groups = new[]
            {
                new PackageDependencyGroup(NuGetFramework.AnyFramework, new[] { new PackageDependency("A", VersionRange.Parse("1.0.0")) }),
                new PackageDependencyGroup(NuGetFramework.Parse("net45"), Array.Empty<PackageDependency>()),
                new PackageDependencyGroup(NuGetFramework.Parse("net8.0"), new[] { new PackageDependency("B", VersionRange.Parse("[1.0.0, 2.0.0)")), new PackageDependency("C") }),
            };

            var text = groups.Flatten();
            Assert.Equal("A:1.0.0:|::net45|B:[1.0.0, 2.0.0):net8.0|C:(, ):net8.0", text);

            var back = DependencyUtility.Unflatten(text + "|b::NET8.0|D:null:net8.0");
            Assert.Null(back[0].TargetFramework);
            Assert.Equal("A", Assert.Single(back[0].Dependencies).Id);
            Assert.Equal("net45", back[1].TargetFramework);
            Assert.Null(back[1].Dependencies);
            // Frameworks and ids match case-insensitively; a "null" range is any version.
            Assert.Equal(3, back.Count);
            Assert.Equal(new[] { "B", "C", "D" }, back[2].Dependencies.Select(x => x.Id));
            Assert.Equal(VersionRange.All, back[2].Dependencies[2].Range);
            Assert.Empty(DependencyUtility.Unflatten(null));
            Assert.Throws<InvalidOperationException>(() => DependencyUtility.Unflatten("A"));
        }

        [Fact]
        public void Comparable_versions_sort_in_version_order()
        {
            var versions = new[] { "1.10.0", "1.9.0", "1.9.0-beta.10", "1.9.0-beta.9", "1.9.0-alpha", "2.0.0.1" };
            var sorted = versions.OrderBy(x => NuGetVersion.Parse(x).ToComparableString(), StringComparer.Ordinal);
            Assert.Equal(new[] { "1.9.0-alpha", "1.9.0-beta.9", "1.9.0-beta.10", "1.9.0", "1.10.0", "2.0.0.1" }, sorted);
        }

        [Fact]
        public void Resources_are_written_with_the_protocol_names_that_the_NuGet_client_reads()
        {
            var index = new FeedServiceIndex(new Uri("http://feeds.test/f/registration"), new Uri("http://feeds.test/f/flat/"));
            var version = NuGetVersion.Parse("1.2.0-Beta");
            var entry = new RegistrationCatalogEntry
            {
                PackageId = "Contoso.Tools",
                Version = version,
                Authors = "Ann,Bob",
                Description = "tools",
                Listed = true,
                PackageContent = index.PackageDownloadUrl("Contoso.Tools", version),
                Tags = new() { "a", "b" },
                DependencyGroups = DependencyUtility.Unflatten("Other:[2.0.0, ):net8.0"),
            };

            var json = JsonConvert.SerializeObject(new RegistrationPageItem { LeafUrl = index.RegistrationLeaf("Contoso.Tools", version).ToString(), CatalogEntry = entry, PackageContent = entry.PackageContent });
            var read = JObject.Parse(json)["catalogEntry"].FromJToken<PackageSearchMetadata>();

            Assert.Equal(new PackageIdentity("Contoso.Tools", version), read.Identity);
            Assert.Equal(new[] { "Ann", "Bob" }, read.Authors.Split(',').Select(x => x.Trim()));
            Assert.Equal("http://feeds.test/f/flat/contoso.tools/1.2.0-beta/contoso.tools.1.2.0-beta.nupkg", (string)JObject.Parse(json)["packageContent"]);
            Assert.Equal("http://feeds.test/f/registration/contoso.tools/1.2.0-beta.json", (string)JObject.Parse(json)["@id"]);
            var group = Assert.Single(read.DependencySets);
            Assert.Equal(NuGetFramework.Parse("net8.0"), group.TargetFramework);
            Assert.Equal(VersionRange.Parse("[2.0.0, )"), Assert.Single(group.Packages).VersionRange);

            var versions = JObject.Parse(JsonConvert.SerializeObject(new PackageContentVersions { Versions = new() { version } }));
            Assert.Equal("1.2.0-Beta", (string)versions["versions"][0]);
        }
    }
}
