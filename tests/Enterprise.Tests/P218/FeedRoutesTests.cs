using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using NuGet.Packaging;
using UiPath.Orchestrator.NuGet3.Server;
using Xunit;

namespace Enterprise.Tests.P218
{
    /// <summary>
    /// The feeds' HTTP routes as the web program maps them, over the feed server's services.
    /// </summary>
    public class FeedRoutesTests
    {
        [Fact]
        public async Task A_package_pushed_with_the_feed_key_is_listed_and_downloaded_and_a_wrong_key_or_feed_is_refused()
        {
            using var feeds = new FeedServerHost();
            var feed = feeds.AddFeed("main", configure: f => f.ApiKey = "key");
            using var host = await new HostBuilder().ConfigureWebHost(web => web.UseTestServer()
                .ConfigureServices(services => services.AddRouting().AddSingleton(feeds.Service).AddSingleton(feeds.Ioc.Resolve<IUnitOfWorkManager>()))
                .Configure(app => app.UseRouting().UseEndpoints(endpoints => endpoints.MapNuGet3Server()))).StartAsync();
            var client = host.GetTestClient();
            HttpRequestMessage Push(string key)
            {
                var request = new HttpRequestMessage(HttpMethod.Put, $"/v3/{feed.Id}/package") { Content = new StreamContent(FeedServerHost.Nupkg("Contoso.Tools", "1.0.0")) };
                request.Headers.Add("X-NuGet-ApiKey", key);
                return request;
            }

            feeds.Permissions.Granted.Clear();
            Assert.Equal(HttpStatusCode.Unauthorized, (await client.SendAsync(Push("other"))).StatusCode);
            Assert.Equal(HttpStatusCode.Created, (await client.SendAsync(Push("key"))).StatusCode);
            feeds.Permissions.Granted.UnionWith(new[] { FeedPermission.Metadata, FeedPermission.Download });

            var root = $"http://localhost/v3/{feed.Id:n}/";
            using var index = JsonDocument.Parse(await client.GetStringAsync($"/v3/{feed.Id}/index.json"));
            Assert.Contains(index.RootElement.GetProperty("resources").EnumerateArray(), r => r.GetProperty("@id").GetString() == root + "packages/");
            using var registration = JsonDocument.Parse(await client.GetStringAsync($"/v3/{feed.Id}/registration/contoso.tools/index.json"));
            var item = registration.RootElement.GetProperty("items")[0].GetProperty("items")[0];
            var download = item.GetProperty("packageContent").GetString();
            Assert.Equal(root + "packages/contoso.tools/1.0.0/contoso.tools.1.0.0.nupkg", download);
            using (var reader = new PackageArchiveReader(await client.GetStreamAsync(download)))
            {
                Assert.Equal("Contoso.Tools", reader.GetIdentity().Id);
            }

            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/v3/{System.Guid.NewGuid()}/index.json")).StatusCode);
        }
    }
}
