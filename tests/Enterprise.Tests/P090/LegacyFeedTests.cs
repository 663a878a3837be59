using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using UiPath.Orchestrator.NuGet3.Server;
using Abp.Domain.Uow;
using Abp.Runtime.Security;
using Microsoft.AspNetCore.Http;
using UiPath.Orchestrator.NuGet3.Server.BackwardsCompatibility;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Packages.Feeds;
using Enterprise.Tests.P218;
using Xunit;

namespace Enterprise.Tests.P090
{
    /// <summary>
    /// The legacy feed routes' first step: the feed found from the route, then read access, then the
    /// rest of the pipeline with the feed in the request's items; failures as XML errors.
    /// </summary>
    public class LegacyFeedTests
    {
        private static async Task<(DefaultHttpContext Context, bool NextRan)> Run(FeedServerHost host, IResolveFeedFromRoute resolver,
            IDictionary<string, object> routeValues, ClaimsPrincipal user = null)
        {
            var context = new DefaultHttpContext { RequestServices = null };
            context.Response.Body = new MemoryStream();
            context.SetEndpoint(new Endpoint(null, new EndpointMetadataCollection(resolver), "legacy"));
            foreach (var value in routeValues)
            {
                context.Request.RouteValues[value.Key] = value.Value;
            }
            if (user != null)
            {
                context.User = user;
            }

            var nextRan = false;
            var middleware = new FeedResolverMiddleware(c =>
            {
                nextRan = true;
                Assert.NotNull(c.Items["Feed"]);
                return Task.CompletedTask;
            }, host.Ioc.Resolve<IUnitOfWorkManager>());
            await middleware.InvokeAsync(context, host.Feeds);
            return (context, nextRan);
        }

        private static XElement Body(HttpContext context)
        {
            context.Response.Body.Position = 0;
            return XDocument.Load(context.Response.Body).Root;
        }

        private static ClaimsPrincipal User(int? tenantId)
        {
            var claims = new List<Claim> { new Claim(AbpClaimTypes.UserId, "7") };
            if (tenantId != null)
            {
                claims.Add(new Claim(AbpClaimTypes.TenantId, tenantId.ToString()));
            }
            return new ClaimsPrincipal(new ClaimsIdentity(claims, "test"));
        }

        [Fact]
        public async Task Public_feed_by_tenant_name_runs_the_rest_with_the_feed()
        {
            using var host = new FeedServerHost();
            var feed = host.AddFeed(StandardFeeds.ProcessesNormalized, configure: f => f.IsPublic = true);

            var (context, nextRan) = await Run(host, new ResolveFeedByName(StandardFeeds.ProcessesNormalized), new Dictionary<string, object> { ["tenant"] = "acme" });

            Assert.True(nextRan);
            Assert.Same(feed, context.Items["Feed"]);
        }

        [Fact]
        public async Task Unknown_feed_is_a_404_error_with_the_restart_warning()
        {
            using var host = new FeedServerHost();

            var (context, nextRan) = await Run(host, new ResolveFeedById(), new Dictionary<string, object> { ["feedId"] = Guid.NewGuid().ToString() });

            Assert.False(nextRan);
            Assert.Equal(404, context.Response.StatusCode);
            var error = Body(context);
            Assert.Equal("FeedNotFound", error.Element("code").Value);
            Assert.Equal(Error.RestartYourRobotWarning, error.Element("comments").Value);
        }

        [Fact]
        public async Task Private_feed_needs_a_user_of_its_tenant_unless_it_is_the_host_libraries_feed()
        {
            using var host = new FeedServerHost();
            var feed = host.AddFeed("main", tenantId: 1);
            var hostLibraries = host.AddFeed("hostlib", tenantId: null, configure: f => f.Purpose = FeedType.Library);
            var byId = new Dictionary<string, object> { ["feedId"] = feed.Id.ToString() };

            var (anonymous, _) = await Run(host, new ResolveFeedById(), byId);
            Assert.Equal(401, anonymous.Response.StatusCode);
            Assert.Equal("AuthenticationRequired", Body(anonymous).Element("code").Value);

            var (otherTenant, otherRan) = await Run(host, new ResolveFeedById(), byId, User(2));
            Assert.False(otherRan);
            Assert.Equal(403, otherTenant.Response.StatusCode);

            var (_, sameTenantRan) = await Run(host, new ResolveFeedById(), byId, User(1));
            Assert.True(sameTenantRan);

            var (_, hostFeedRan) = await Run(host, new ResolveFeedById(), new Dictionary<string, object> { ["feedId"] = hostLibraries.Id.ToString() }, User(2));
            Assert.True(hostFeedRan);
        }

        [Fact]
        public async Task Feed_writer_gives_an_atom_entry_per_package_pointing_at_the_v3_download()
        {
            var feed = new InternalFeedInfo { Id = Guid.Parse("0f8fad5b-d9cb-469f-a165-70867728950e"), Name = "main" };
            var context = new DefaultHttpContext();
            context.Request.Scheme = "http";
            context.Request.Host = new HostString("server.test");
            context.Request.Path = "/feed/acme/Packages";
            context.Request.QueryString = new QueryString("?$top=5");
            var package = new ODataPackage { Id = "Foo.Bar", Version = "1.0.0-Beta", NormalizedVersion = "1.0.0-Beta", Authors = "Ann", Summary = "s", LastUpdated = new DateTime(2024, 1, 2, 0, 0, 0, DateTimeKind.Utc) };

            using var output = new MemoryStream();
            await new PackageFeedWriter(context, feed, new[] { package }).WriteToAsync(output);

            output.Position = 0;
            XNamespace atom = "http://www.w3.org/2005/Atom";
            XNamespace d = "http://schemas.microsoft.com/ado/2007/08/dataservices";
            var root = XDocument.Load(output).Root;
            Assert.Equal(Error.RestartYourRobotWarning, root.Element(atom + "subtitle").Value);
            var entry = Assert.Single(root.Elements(atom + "entry"));
            Assert.Equal("http://server.test/feed/Packages(Id='Foo.Bar',Version='1.0.0-Beta')", entry.Element(atom + "id").Value);
            Assert.Equal("http://server.test/v3/0f8fad5bd9cb469fa16570867728950e/packages/foo.bar/1.0.0-beta/foo.bar.1.0.0-beta.nupkg",
                entry.Element(atom + "content").Attribute("src").Value);
            Assert.Equal("Foo.Bar", entry.Descendants(d + "Id").Single().Value);
        }

        [Fact]
        public async Task Legacy_listing_applies_the_OData_query_and_refuses_one_beyond_its_limits()
        {
            using var feeds = new FeedServerHost();
            var feed = feeds.AddFeed(StandardFeeds.ProcessesNormalized, configure: f => f.IsPublic = true);
            foreach (var version in new[] { "1.0.0", "2.0.0", "3.0.0" })
            {
                await feeds.Protocol(feed).PushAsync(null, FeedServerHost.Nupkg("Contoso.Tools", version));
            }

            using var host = await new HostBuilder().ConfigureWebHost(web => web.UseTestServer()
                .ConfigureServices(services => services.AddRouting().AddSingleton<IFeedsManager>(feeds.Feeds)
                    .AddSingleton(feeds.Ioc.Resolve<IUnitOfWorkManager>()).AddSingleton(feeds.Ioc.Resolve<InternalNuGetClientFactory>()))
                .Configure(app => app.UseRouting().UseEndpoints(endpoints =>
                {
                    endpoints.ConfigureOData();
                    endpoints.MapNuGet2Server();
                }))).StartAsync();
            var client = host.GetTestClient();

            var listing = XDocument.Parse(await client.GetStringAsync("/feed/acme/Packages?$filter=Version ne '2.0.0'&$orderby=Version desc&$top=1"));
            XNamespace d = "http://schemas.microsoft.com/ado/2007/08/dataservices";
            Assert.Equal("3.0.0", Assert.Single(listing.Descendants(d + "Version")).Value);
            Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync("/feed/acme/Packages?$top=1001")).StatusCode);
        }
    }
}
