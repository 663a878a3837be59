using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using UiPath.IdentityServer.Client;
using UiPath.IdentityServer.Client.Models;
using Xunit;

namespace Enterprise.Tests.P049
{
    /// <summary>
    /// The client's calls as a caller makes them, against a handler that records each request and
    /// answers with a fixed status and body.
    /// </summary>
    public class ClientTests
    {
        private sealed class RecordingHandler : HttpMessageHandler
        {
            private readonly HttpStatusCode _status;
            private readonly string _body;

            public RecordingHandler(HttpStatusCode status, string body)
            {
                _status = status;
                _body = body;
            }

            public HttpRequestMessage Request { get; private set; }

            public string RequestBody { get; private set; }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Request = request;
                RequestBody = request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken);
                return new HttpResponseMessage(_status) { Content = new StringContent(_body ?? string.Empty, Encoding.UTF8, "application/json") };
            }
        }

        private static IdentityServerApi Api(RecordingHandler handler) =>
            new IdentityServerApi(new HttpClient(handler), "http://127.0.0.1:5000/identity", null, true);

        [Fact]
        public async Task ScimUsers_CreateUsers_PostsTheUserWithTheBearerToken()
        {
            var handler = new RecordingHandler(HttpStatusCode.Created, "{\"id\":\"42\",\"userName\":\"alice\"}");
            var configuration = new Configuration { BasePath = new Uri("http://127.0.0.1:5000/identity"), AccessToken = "tok" };
            using var users = new ScimUsers(new HttpClient(handler), configuration);

            var created = await users.CreateUsersAsync(new CreateUserCommandSCIM { UserName = "alice" });

            Assert.Equal("42", created.Id);
            Assert.Equal(HttpMethod.Post, handler.Request.Method);
            Assert.Equal("http://127.0.0.1:5000/identity/scim/users", handler.Request.RequestUri.ToString());
            Assert.Equal("Bearer tok", handler.Request.Headers.Authorization.ToString());
            Assert.Equal("application/json", handler.Request.Content.Headers.ContentType.MediaType);
            Assert.Contains("\"userName\": \"alice\"", handler.RequestBody);
        }

        [Fact]
        public async Task ScimUsers_StatusOutsideTheAcceptedList_IsHttpOperationException()
        {
            var handler = new RecordingHandler(HttpStatusCode.Conflict, "taken");
            using var users = new ScimUsers(new HttpClient(handler), "http://127.0.0.1:5000");

            var ex = await Assert.ThrowsAsync<HttpOperationException>(() => users.GetUsersAsync("7"));

            Assert.Equal("http://127.0.0.1:5000/scim/users/7", handler.Request.RequestUri.ToString());
            Assert.Equal("taken", ex.Response.Content);
        }

        [Fact]
        public async Task ScimUsers_MissingUserId_IsRejectedBeforeAnyRequest()
        {
            var handler = new RecordingHandler(HttpStatusCode.OK, null);
            using var users = new ScimUsers(new HttpClient(handler), "http://127.0.0.1:5000");

            var ex = await Assert.ThrowsAsync<ApiException>(() => users.DeleteUsersAsync(null));

            Assert.Equal(400, ex.ErrorCode);
            Assert.Null(handler.Request);
        }

        [Fact]
        public async Task ScimGroups_Get_SendsTheFilterAsQuery()
        {
            var handler = new RecordingHandler(HttpStatusCode.OK, "{\"totalResults\":1,\"Resources\":[{\"id\":\"g\",\"displayName\":\"Ops\"}]}");
            using var groups = new ScimGroups(new HttpClient(handler), "http://127.0.0.1:5000");

            var result = await groups.GetAsync(filter: "displayName eq \"Ops\"");

            Assert.Equal("Ops", result.Resources.Single().DisplayName);
            Assert.Equal("?filter=displayName%20eq%20%22Ops%22", handler.Request.RequestUri.Query);
        }

        [Fact]
        public async Task AuditIngestion_IngestAuditEvent_SendsTheAccountHeader()
        {
            var handler = new RecordingHandler(HttpStatusCode.OK, null);
            var account = Guid.NewGuid();
            using var audit = new AuditIngestion(new HttpClient(handler), "http://127.0.0.1:5000");

            await audit.IngestAuditEventAsync(account, new AuditEventApiDto(source: "identity", action: "login"));

            Assert.Equal("/api/auditlogs", handler.Request.RequestUri.AbsolutePath);
            Assert.Equal(account.ToString(), handler.Request.Headers.GetValues("x-UiPath-Internal-AccountId").Single());
            Assert.Contains("\"source\"", handler.RequestBody);
        }

        [Fact]
        public async Task ExternalIdentityProvider_List_ReadsTheProvidersOfAPartition()
        {
            var partition = Guid.NewGuid();
            var handler = new RecordingHandler(HttpStatusCode.OK, "[{\"id\":3,\"authenticationScheme\":\"aad\",\"isExclusive\":true}]");

            var providers = await Api(handler).ExternalIdentityProvider.GetExternalIdentityProvidersAsync(partition);

            Assert.Equal($"http://127.0.0.1:5000/identity/api/ExternalIdentityProvider?partitionGlobalId={partition}", handler.Request.RequestUri.ToString());
            Assert.Equal("aad", providers.Single().AuthenticationScheme);
        }

        [Fact]
        public async Task OperationGroups_ErrorStatus_IsHttpOperationExceptionWithTheBody()
        {
            var handler = new RecordingHandler(HttpStatusCode.NotFound, "no such provider");

            var ex = await Assert.ThrowsAsync<HttpOperationException>(() => Api(handler).ExternalIdentityProvider.SetIsExclusiveAsync(9));

            Assert.Equal(HttpMethod.Put, handler.Request.Method);
            Assert.Equal(HttpStatusCode.NotFound, ex.Response.StatusCode);
            Assert.Equal("no such provider", ex.Response.Content);
        }

        [Fact]
        public async Task ReferenceToken_CreateToken_ReturnsThePlainTokenText()
        {
            var handler = new RecordingHandler(HttpStatusCode.OK, "abc.def");

            var token = await Api(handler).ReferenceToken.CreateTokenAsync(new CreateReferenceTokenCommand());

            Assert.Equal("abc.def", token);
        }

        [Fact]
        public async Task PartitionMove_StartMaintenanceModeOnSource_PostsTheRequest()
        {
            var partition = Guid.NewGuid();
            var handler = new RecordingHandler(HttpStatusCode.OK, "{}");

            var response = await Api(handler).PartitionMove.StartMaintenanceModeOnSourceAsync(partition, new MaintenanceModeRequest());

            Assert.NotNull(response);
            Assert.Equal(HttpMethod.Post, handler.Request.Method);
            Assert.Equal($"/identity/api/PartitionMove/Source/{partition}/MaintenanceMode", handler.Request.RequestUri.AbsolutePath);
        }
    }
}
