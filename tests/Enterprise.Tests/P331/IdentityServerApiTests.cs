using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using RestSharp;
using UiPath.TestManager.Provisioner.IdentityServer.Api;
using UiPath.TestManager.Provisioner.IdentityServer.Api.Dto;
using Xunit;

namespace Enterprise.Tests.P331
{
    public class IdentityServerApiTests
    {
        // Answers one request and hands back its method, path and body.
        private static async Task<(string Method, string Path, string Body)> Answer(HttpListener listener, int status, string content = null)
        {
            var context = await listener.GetContextAsync();
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = await reader.ReadToEndAsync();
            context.Response.StatusCode = status;
            if (content != null)
            {
                var bytes = Encoding.UTF8.GetBytes(content);
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
            }
            context.Response.Close();
            return (context.Request.HttpMethod, context.Request.Url.AbsolutePath, body);
        }

        private static IdentityServerRequestHandler Handler(string prefix) => new IdentityServerRequestHandler(new RestClient(prefix));

        [Fact]
        public async Task Clients_are_listed_read_created_and_updated_on_their_routes()
        {
            using var listener = LoopbackPort.Http(out var prefix);
            var service = new ClientService(Handler(prefix));

            var list = service.GetClients();
            var listed = await Answer(listener, 200, "[{\"ClientId\":\"a\",\"AllowedScopes\":[\"s1\"]}]");
            var clients = await list;
            var read = service.GetClientByClientId("a");
            var readRequest = await Answer(listener, 200, "{\"ClientId\":\"a\",\"AccessTokenLifetime\":60}");
            var client = await read;
            var create = service.CreateClient(new CreateClientCommand { ClientId = "b" });
            var created = await Answer(listener, 201);
            await create;
            var update = service.UpdateClient(new UpdateClientCommand { ClientId = "c", ClientName = "C" });
            var updated = await Answer(listener, 204);
            await update;

            Assert.Equal(("GET", "/api/Client"), (listed.Method, listed.Path));
            Assert.Equal("s1", Assert.Single(clients).AllowedScopes[0]);
            Assert.Equal(("GET", "/api/Client/a"), (readRequest.Method, readRequest.Path));
            Assert.Equal(60, client.AccessTokenLifetime);
            Assert.Equal(("POST", "/api/Client"), (created.Method, created.Path));
            Assert.Equal("b", (string)JObject.Parse(created.Body)["ClientId"]);
            Assert.Equal(("PUT", "/api/Client/c"), (updated.Method, updated.Path));
            Assert.Equal("C", (string)JObject.Parse(updated.Body)["ClientName"]);
        }

        [Fact]
        public async Task Api_resources_are_listed_read_and_created_on_their_routes()
        {
            using var listener = LoopbackPort.Http(out var prefix);
            var service = new ApiResourceService(Handler(prefix));

            var list = service.GetApiResources();
            var listed = await Answer(listener, 200, "[{\"Name\":\"r\",\"Enabled\":true}]");
            Assert.True(Assert.Single(await list).Enabled);
            var read = service.GetApiResourceByName("r");
            var readRequest = await Answer(listener, 200, "{\"Name\":\"r\",\"DisplayName\":\"R\"}");
            Assert.Equal("R", (await read).DisplayName);
            var create = service.CreateApiResource(new CreateApiResourceCommand { Name = "n", UserClaims = new List<string> { "email" } });
            var created = await Answer(listener, 200, "{}");
            await create;

            Assert.Equal(("GET", "/api/ApiResource"), (listed.Method, listed.Path));
            Assert.Equal(("GET", "/api/ApiResource/r"), (readRequest.Method, readRequest.Path));
            Assert.Equal(("POST", "/api/ApiResource"), (created.Method, created.Path));
            Assert.Equal("email", (string)JObject.Parse(created.Body)["UserClaims"][0]);
        }

        [Fact]
        public async Task Login_sends_the_tenant_as_partition_then_profile_and_antiforgery_are_read()
        {
            using var listener = LoopbackPort.Http(out var prefix);
            var handler = Handler(prefix);
            var account = new AccountService(handler);

            var login = account.Login("user", "pw", "tenant1");
            var loginRequest = await Answer(listener, 200, "{}");
            await login;
            var profile = account.GetProfile();
            var profileRequest = await Answer(listener, 200, "{\"Claims\":[{\"Type\":\"sub\",\"Value\":\"42\"}]}");
            Assert.Equal("42", Assert.Single((await profile).Claims).Value);
            var generate = new AntiForgeryService(handler).Generate();
            var generateRequest = await Answer(listener, 200, "{}");
            await generate;

            var body = JObject.Parse(loginRequest.Body);
            Assert.Equal(("POST", "/api/Account/Login"), (loginRequest.Method, loginRequest.Path));
            Assert.Equal("tenant1", (string)body["PartitionName"]);
            Assert.Equal("tenant1", (string)body["Tenant"]);
            Assert.Equal("user", (string)body["UsernameOrEmail"]);
            Assert.Equal(("GET", "/api/Account/Profile"), (profileRequest.Method, profileRequest.Path));
            Assert.Equal(("GET", "/api/AntiForgery/generate"), (generateRequest.Method, generateRequest.Path));
        }

        [Fact]
        public async Task Failed_answers_become_unauthorized_or_http_exceptions()
        {
            using var listener = LoopbackPort.Http(out var prefix);
            var service = new ClientService(Handler(prefix));

            var unauthorized = service.GetClients();
            await Answer(listener, 401);
            await Assert.ThrowsAsync<UnauthorizedAccessException>(() => unauthorized);

            var badRequest = service.GetClients();
            await Answer(listener, 400, "{\"Message\":\"m\",\"ErrorMessage\":\"x\"}");
            var withBody = await Assert.ThrowsAsync<HttpException>(() => badRequest);
            Assert.Equal(HttpStatusCode.BadRequest, withBody.StatusCode);
            Assert.Equal(4, withBody.Message.Split(Environment.NewLine).Length);
            Assert.EndsWith("m" + Environment.NewLine + "x", withBody.Message);

            var serverError = service.GetClients();
            await Answer(listener, 500);
            var noBody = await Assert.ThrowsAsync<HttpException>(() => serverError);
            Assert.EndsWith(":InternalServerError", noBody.Message);
            Assert.Null(noBody.ErrorMessage);
        }

        [Fact]
        public async Task A_server_that_cannot_be_reached_gives_an_http_exception_with_the_cause()
        {
            LoopbackPort.Http(out var prefix).Close();

            var error = await Assert.ThrowsAsync<HttpException>(() => new ClientService(Handler(prefix)).GetClients());

            Assert.NotNull(error.InnerException);
        }
    }
}
