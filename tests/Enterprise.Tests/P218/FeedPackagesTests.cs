using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using NuGet.Packaging;
using NuGet.Versioning;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Packages;
using Xunit;

namespace Enterprise.Tests.P218
{
    /// <summary>
    /// A feed's packages as the package managers use them: through the feed factory's NuGet v3
    /// client wrapper over the internal feed.
    /// </summary>
    public class FeedPackagesTests
    {
        private static MemoryStream ProcessPackage(string version)
        {
            var builder = new PackageBuilder { Id = "Invoices", Version = NuGetVersion.Parse(version), Description = "Invoices process" };
            builder.Authors.Add("Ann");
            builder.Files.Add(new PhysicalPackageFile(new MemoryStream(Encoding.UTF8.GetBytes("{\"name\":\"Invoices\"}"))) { TargetPath = "lib/net45/project.json" });
            builder.Files.Add(new PhysicalPackageFile(new MemoryStream(Encoding.UTF8.GetBytes("{\"rows\":2}"))) { TargetPath = "lib/net45/Tests/data.json" });
            var stream = new MemoryStream();
            builder.Save(stream);
            return new MemoryStream(stream.ToArray());
        }

        [Fact]
        public async Task A_package_is_read_uploaded_listed_and_removed_through_the_feed()
        {
            using var host = new FeedServerHost();
            var info = host.AddFeed("Processes");
            var feed = await host.Request(() => host.Feeds.GetFeedAsync(info.Id));
            var packages = feed.Packages;

            var file = await packages.ExtractAsync(ProcessPackage("1.0.0"));
            Assert.Equal(new PackageKey("Invoices", "1.0.0"), file.Key);
            Assert.Equal("{\"name\":\"Invoices\"}", new StreamReader(file.GetProjectStream()).ReadToEnd());
            Assert.Equal("{\"rows\":2}", new StreamReader(file.GetVariationStream("Tests\\data.json")).ReadToEnd());
            Assert.Null(file.GetVariationStream("missing.json"));

            var uploaded = await host.Request(() => packages.UploadAsync(file));
            await host.Request(async () => await packages.UploadAsync(await packages.ExtractAsync(ProcessPackage("1.1.0"))));
            Assert.Equal(("Invoices", "1.0.0"), (uploaded.Id, uploaded.Version));
            Assert.Equal(new PackageKey("Invoices", "1.1.0"), await host.Request(() => packages.GetLatestAsync("Invoices")));
            Assert.True(await host.Request(() => packages.ExistsAsync(new PackageKey("Invoices", "1.0.0"))));
            Assert.Equal(2, (await host.Request(() => packages.GetVersionsAsync("Invoices", null, null))).TotalCount);
            var download = new MemoryStream();
            await host.Request(() => packages.DownloadAsync(new PackageKey("Invoices", "1.0.0"), download));
            Assert.Equal(ProcessPackage("1.0.0").Length, download.Length);

            // A feed that doesn't allow deletions unlists the version.
            await host.Request(() => packages.DeleteAsync(new PackageKey("Invoices", "1.1.0")));
            Assert.Equal(new PackageKey("Invoices", "1.0.0"), await host.Request(() => packages.GetLatestAsync("Invoices")));
            await Assert.ThrowsAsync<BadRequestException>(() => packages.ExtractAsync(new MemoryStream(new byte[] { 1, 2, 3 })));
        }
    }
}
