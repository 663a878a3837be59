using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;
using UiPath.IdentityServer.Directory.Abstractions.Interfaces;
using UiPath.IdentityServer.Directory.SCIM.Read;
using UiPath.Platform.Logging.Abstractions;
using Xunit;

namespace Enterprise.Tests.P118
{
    // The adapter runs against an in-process SCIM endpoint: a message handler that answers the
    // requests it is sent from a small user and group store.
    public class ScimReadAdapterTests
    {
        private const string GroupExtension = "urn:sap:cloud:scim:schemas:extension:custom:2.0:Group";

        private sealed class ScimEndpoint : HttpMessageHandler
        {
            public readonly List<HttpRequestMessage> Requests = new();
            public Func<HttpRequestMessage, HttpResponseMessage> Answer;

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Requests.Add(request);
                return Task.FromResult(Answer(request));
            }
        }

        private sealed class Factory : IHttpClientFactory
        {
            private readonly HttpMessageHandler _handler;
            public Factory(HttpMessageHandler handler) => _handler = handler;
            public HttpClient CreateClient(string name) => new(_handler, false);
        }

        private static HttpResponseMessage Json(object body, HttpStatusCode status = HttpStatusCode.OK)
            => new(status) { Content = new StringContent(JToken.FromObject(body).ToString()) };

        private static object Page(int total, params object[] resources)
            => new { totalResults = total, itemsPerPage = resources.Length, startIndex = 1, Resources = resources };

        private static object Group(string id, string name, string display)
            => new Dictionary<string, object> { ["id"] = id, ["displayName"] = display, [GroupExtension] = new { name } };

        private static async Task<(ScimReadAdapter Adapter, ScimEndpoint Endpoint)> CreateAsync(string configuration = null)
        {
            var endpoint = new ScimEndpoint();
            var adapter = new ScimReadAdapter(new UiPathLogger<IDirectoryAdapterConfiguration>(NullLoggerFactory.Instance), new Factory(endpoint));
            await ((IDirectoryAdapterConfiguration)adapter).InitializeAsync(configuration
                ?? "{\"AuthenticationType\":\"Bearer\",\"Secret\":\"tok\",\"ScimEndpoint\":\"https://scim.test/v2\"}");
            return (adapter, endpoint);
        }

        [Fact]
        public async Task Configuration_IsCheckedForEndpointAndCredentials()
        {
            IDirectoryAdapterConfiguration adapter = (await CreateAsync()).Adapter;

            Assert.True(await adapter.ValidateConfigurationAsync("{\"AuthenticationType\":\"Basic\",\"Username\":\"u\",\"Secret\":\"p\",\"ScimEndpoint\":\"http://scim.test\"}"));
            Assert.Equal(new[] { "AuthenticationType", "Username", "Secret", "ScimEndpoint" }, adapter.GetConfiguration().Select(c => c.Key));
            Assert.Equal(UiPath.IdentityServer.Directory.SCIM.Read.Resources.ScimUrlLabel, adapter.GetConfiguration().Last().DisplayName);
            Assert.Equal("scim.read", adapter.GetAdapterInfo().Identifier);

            async Task<DirectoryAdapterErrorCode> Code(string configuration)
                => (await Assert.ThrowsAsync<DirectoryAdapterException>(() => adapter.ValidateConfigurationAsync(configuration))).ErrorCode;

            Assert.Equal(DirectoryAdapterErrorCode.InvalidConfiguration, await Code(" "));
            Assert.Equal(DirectoryAdapterErrorCode.InvalidConfiguration, await Code("null"));
            Assert.Equal(DirectoryAdapterErrorCode.InvalidConfiguration, await Code("{not json"));
            Assert.Equal(DirectoryAdapterErrorCode.MissingScimEndpoint, await Code("{\"AuthenticationType\":\"None\"}"));
            Assert.Equal(DirectoryAdapterErrorCode.InvalidScimEndpoint, await Code("{\"ScimEndpoint\":\"ftp://scim.test\"}"));
            Assert.Equal(DirectoryAdapterErrorCode.MissingScimAuthSettings, await Code("{\"AuthenticationType\":\"Basic\",\"Username\":\"u\",\"ScimEndpoint\":\"http://scim.test\"}"));
            Assert.Equal(DirectoryAdapterErrorCode.MissingScimAuthSettings, await Code("{\"AuthenticationType\":\"Bearer\",\"ScimEndpoint\":\"http://scim.test\"}"));
        }

        [Fact]
        public async Task Search_ReadsGroupsThenFillsThePageWithUsers()
        {
            var (adapter, endpoint) = await CreateAsync();
            endpoint.Answer = request => request.RequestUri.AbsolutePath.EndsWith("/Groups")
                ? Json(Page(1, Group("g1", "sales", "Sales team")))
                : Json(Page(1, new { id = "u1", userName = "sam", name = new { givenName = "Sam", familyName = "Hill" }, emails = new[] { new { value = "sam@x.test", primary = true } } }));

            var results = (await ((IDirectoryAdapter)adapter).SearchAsync("sa\"m", null, 3)).ToList();

            Assert.Equal(new[] { DirectoryEntityType.Group, DirectoryEntityType.User }, results.Select(r => r.Type));
            Assert.Equal(("sales", "Sales team"), (results[0].Identifier, results[0].DisplayName));
            Assert.Equal(("u1", "Sam Hill", "sam@x.test"), (results[1].Identifier, results[1].DisplayName, results[1].Email));

            var userQuery = Uri.UnescapeDataString(endpoint.Requests[1].RequestUri.Query);
            Assert.Contains("userName sw \"sa\\\"m\"", userQuery);
            Assert.Contains("startIndex=1&count=2", userQuery);
            Assert.Equal("Bearer tok", endpoint.Requests[1].Headers.Authorization.ToString());
        }

        [Fact]
        public async Task Resolve_MapsCoreEnterpriseAndExtensionAttributes()
        {
            var (adapter, endpoint) = await CreateAsync("{\"ScimEndpoint\":\"https://scim.test/v2\",\"AttributeMapper\":{\"JobTitle\":\"urn:ietf:params:scim:schemas:extension:custom:2.0:User.role\"}}");
            endpoint.Answer = _ => Json(new Dictionary<string, object>
            {
                ["id"] = "u1",
                ["userName"] = "sam",
                ["displayName"] = "None",
                ["title"] = "Clerk",
                ["name"] = new { givenName = "Sam", familyName = "Hill" },
                ["urn:ietf:params:scim:schemas:extension:enterprise:2.0:User"] = new { department = "Ops", organization = "Acme" },
                ["urn:ietf:params:scim:schemas:extension:custom:2.0:User"] = new { role = "Lead" }
            });

            var user = Assert.IsType<DirectoryUser>(await ((IDirectoryAdapter)adapter).ResolveAsync("u1", DirectoryEntityType.User));

            Assert.Equal(("u1", "sam", "Sam", "Hill"), (user.Identifier, user.Name, user.FirstName, user.LastName));
            Assert.Equal(("Ops", "Acme", "Lead"), (user.Department, user.CompanyName, user.JobTitle));
            Assert.Null(endpoint.Requests.Single().Headers.Authorization);
            Assert.EndsWith("/v2/Users/u1", endpoint.Requests.Single().RequestUri.AbsolutePath);

            endpoint.Answer = _ => new HttpResponseMessage(HttpStatusCode.Unauthorized);
            var error = await Assert.ThrowsAsync<DirectoryAdapterException>(() => ((IDirectoryAdapter)adapter).ResolveAsync("u1", DirectoryEntityType.User));
            Assert.Equal(DirectoryAdapterErrorCode.CredentialsInvalid, error.ErrorCode);
            Assert.Equal(DirectoryAdapterErrorCode.InvalidParameters,
                (await Assert.ThrowsAsync<DirectoryAdapterException>(() => ((IDirectoryAdapter)adapter).ResolveAsync(" ", DirectoryEntityType.User))).ErrorCode);
        }

        [Fact]
        public async Task ResolveGroupByName_NoneIsUnknown_TwoAreADuplicate()
        {
            var (adapter, endpoint) = await CreateAsync();
            endpoint.Answer = _ => Json(Page(0));
            Assert.Equal(DirectoryAdapterErrorCode.UnknownEntity,
                (await Assert.ThrowsAsync<DirectoryAdapterException>(() => ((IDirectoryAdapter)adapter).ResolveByNameAsync("sales", DirectoryEntityType.Group))).ErrorCode);

            endpoint.Answer = _ => Json(Page(2, Group("g1", "sales", "A"), Group("g2", "sales", "B")));
            Assert.Equal(DirectoryAdapterErrorCode.DuplicateGroupName,
                (await Assert.ThrowsAsync<DirectoryAdapterException>(() => ((IDirectoryAdapter)adapter).ResolveByNameAsync("sales", DirectoryEntityType.Group))).ErrorCode);

            endpoint.Answer = _ => Json(Page(1, new Dictionary<string, object> { ["id"] = "g1", ["displayName"] = "A" }));
            Assert.Equal(DirectoryAdapterErrorCode.GroupAttributesMissing,
                (await Assert.ThrowsAsync<DirectoryAdapterException>(() => ((IDirectoryAdapter)adapter).ResolveByNameAsync("sales", DirectoryEntityType.Group))).ErrorCode);
        }

        [Fact]
        public async Task GroupMembership_ReadsTheUsersGroupsAndKeepsTheAskedOnes()
        {
            var (adapter, endpoint) = await CreateAsync();
            endpoint.Answer = request => request.RequestUri.AbsolutePath.EndsWith("/Users/u1")
                ? Json(new { id = "u1", groups = new[] { new { value = "g1" }, new { value = "g2" } } })
                : Json(Page(2, Group("g1", "sales", "Sales"), Group("g2", "ops", "Ops")));

            var ids = await ((IDirectoryAdapter)adapter).GetGroupIdsMembershipAsync("u1", new[] { "OPS" });

            Assert.Equal(new[] { "ops" }, ids);
            Assert.Contains("(id eq \"g1\") or (id eq \"g2\")", Uri.UnescapeDataString(endpoint.Requests[1].RequestUri.Query));
        }

        [Fact]
        public async Task ListReads_FollowTheServersPageSizeUntilTheTotal()
        {
            var (adapter, endpoint) = await CreateAsync();
            var users = Enumerable.Range(1, 5).Select(i => new { id = "u" + i, userName = "n" + i }).ToArray();
            endpoint.Answer = request =>
            {
                var start = int.Parse(System.Web.HttpUtility.ParseQueryString(request.RequestUri.Query)["startIndex"]);
                return Json(Page(5, users.Skip(start - 1).Take(2).ToArray()));
            };

            var resolved = await adapter.BulkResolveAsync(new[] { "u1", "U1", "u5", "u9" }, new[] { DirectoryEntityType.User });

            Assert.Equal(new[] { "1", "3", "5" }, endpoint.Requests.Select(r => System.Web.HttpUtility.ParseQueryString(r.RequestUri.Query)["startIndex"]));
            Assert.Equal(new[] { "u1", "u5", "u9" }, resolved.Keys);
            Assert.Equal("n5", resolved["u5"].Name);
            Assert.Null(resolved["u9"]);
        }

        [Fact]
        public void HttpClient_IsRegisteredUnderItsName()
        {
            var services = new ServiceCollection().AddUiPathScimHttpClient();
            services.AddSingleton<ILoggerFactory>(NullLoggerFactory.Instance);
            services.AddSingleton(typeof(IUiPathLogger<>), typeof(UiPathLogger<>));
            using var provider = services.BuildServiceProvider();

            Assert.Equal(TimeSpan.FromSeconds(60), provider.GetRequiredService<IHttpClientFactory>().CreateClient(ScimClientSettings.HttpClientName).Timeout);
            Assert.Equal("scim.read", ActivatorUtilities.CreateInstance<ScimReadAdapter>(provider).GetAdapterInfo().Identifier);
        }
    }
}
