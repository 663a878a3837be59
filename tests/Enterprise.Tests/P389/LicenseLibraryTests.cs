using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Net;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json.Linq;
using UiPath.Licensing.Library.Core;
using UiPath.Licensing.Library.Core.Exceptions;
using UiPath.Licensing.Library.Core.Models;
using UiPath.Licensing.Library.Core.Utilities;
using Xunit;
using Status = UiPath.Licensing.Library.Core.OperationStatus.OperationStatus;
using StatusDescription = UiPath.Licensing.Library.Core.OperationStatus.OperationStatusDescription;

namespace Enterprise.Tests.P389
{
    public class LicenseLibraryTests
    {
        private static readonly Dictionary<string, string> Machine = new() { [LicensingModelDataConstants.MACHINE_ID] = "m-1" };

        private class ListLogger : ILicenseLibraryLogger
        {
            public readonly List<string> Lines = new();
            public void Debug(string message) => Lines.Add(message);
            public void Info(string message) => Lines.Add(message);
            public void Warn(string message) => Lines.Add(message);
            public void Error(string message) => Lines.Add(message);
            public void Error(string message, Exception ex) => Lines.Add(message + ex.Message);
        }

        // The library's trusted key; no token in these tests is signed with it.
        private class TrustedKey : ISecurityKeyProvider
        {
            public AsymmetricSecurityKey PublicKey { get; } = new RsaSecurityKey(RSA.Create(2048));
        }

        private static LicenseLibrary Library(ListLogger logger = null) =>
            new(new LicensingLibraryConfig { SupportedBundles = new List<string> { "STUDIO" } }, new TrustedKey(), logger ?? new ListLogger());

        private static HttpListener Listen(out string url)
        {
            var listener = LoopbackPort.Http(out url);
            url = url.TrimEnd('/');
            return listener;
        }

        private static async Task<(string method, string path, string body)> Answer(HttpListener listener, int status, string contentType, string body)
        {
            var context = await listener.GetContextAsync();
            string request;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                request = await reader.ReadToEndAsync();
            context.Response.StatusCode = status;
            if (contentType != null) context.Response.ContentType = contentType;
            var bytes = Encoding.UTF8.GetBytes(body ?? "");
            await context.Response.OutputStream.WriteAsync(bytes);
            context.Response.Close();
            return (context.Request.HttpMethod, context.Request.Url.AbsolutePath, request);
        }

        private static string Token(SigningCredentials credentials)
        {
            var header = credentials == null ? new JwtHeader() : new JwtHeader(credentials);
            header["version"] = "1";
            header["activation"] = "1";
            var license = "{\"licenseModel\":\"MACHINE\",\"licensingModelData\":{\"machineId\":\"m-1\"},\"endDate\":4102444800000}";
            return new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(header, new JwtPayload(new[] { new Claim("license", license) })));
        }

        [Fact]
        public void Bundles_must_be_set_unless_ignored_and_not_both()
        {
            var key = new TrustedKey();
            Assert.Throws<ArgumentException>(() => new LicenseLibrary(new LicensingLibraryConfig(), key, new ListLogger()));
            Assert.Throws<ArgumentException>(() => new LicenseLibrary(
                new LicensingLibraryConfig { IgnoreSupportedBundles = true, SupportedBundles = new List<string> { "STUDIO" } }, key, new ListLogger()));
        }

        [Fact]
        public void Offline_requests_are_base64_json_and_the_code_is_masked_in_the_log()
        {
            var logger = new ListLogger();
            var library = Library(logger);

            var activation = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(
                library.GetOfflineActivationRequest("ABCD-EFGH-IJKL-MNOP", Machine, "a@b.c", supportedSubscriptionCodesRegex: "^S"))));
            var deactivation = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(
                library.GetOfflineDeactivationRequest("ABCD-EFGH-IJKL-MNOP", Machine))));

            Assert.Equal("ABCD-EFGH-IJKL-MNOP", (string)activation["licenseCode"]);
            Assert.Equal("a@b.c", (string)activation["email"]);
            Assert.Equal("m-1", (string)activation["licensingModelData"]["machineId"]);
            Assert.Equal("STUDIO", (string)activation["supportedBundles"][0]);
            Assert.Equal("^S", (string)activation["supportedSubscriptionCodesRegex"]);
            Assert.Null(deactivation["email"]);
            Assert.Equal("m-1", (string)deactivation["licensingModelData"]["machineId"]);
            Assert.Contains(logger.Lines, l => l.Contains("ABCD-EFGH-IJ-****-****"));
            Assert.DoesNotContain(logger.Lines, l => l.Contains("IJKL-MNOP"));
            Assert.Equal("[empty]", Censor.CensorLicenseCode(null));
        }

        [Fact]
        public async Task Online_activation_puts_the_request_and_a_refusal_carries_the_servers_error_code()
        {
            using var listener = Listen(out var url);
            var activate = Library().ActivateAsync(url, "CODE-1", Machine, "a@b.c");
            var (method, path, body) = await Answer(listener, 400, "application/json", "{\"errorCode\":\"ERR101\"}");

            var error = await Assert.ThrowsAsync<CustomCommunicationException>(() => activate);
            Assert.Equal(("PUT", "/api/license/activation"), (method, path));
            var sent = JObject.Parse(body);
            Assert.Equal("CODE-1", (string)sent["licenseCode"]);
            Assert.Equal("STUDIO", (string)sent["supportedBundles"][0]);
            Assert.Equal(Status.BeforeStartDate, error.OperationStatus);
        }

        [Theory]
        [InlineData(503, null, "", Status.ServerDown)]
        [InlineData(407, null, "", Status.ProxyAuthenticationError)]
        [InlineData(200, "text/html", "<html>proxy sign-in</html>", Status.GenericServerError)]
        [InlineData(400, "application/json", "{\"message\":\"no code\"}", Status.GenericServerError)]
        [InlineData(400, "application/json", "{\"errorCode\":\"ERR104\"}", Status.UnknownServerErrorCode)]
        [InlineData(400, "application/json", "{\"errorCode\":\"ERR999\"}", Status.UnknownServerErrorCode)]
        [InlineData(400, "text/plain", "not json", Status.GenericServerError)]
        public async Task Server_answers_other_than_a_json_200_become_statuses(int code, string contentType, string body, Status expected)
        {
            using var listener = Listen(out var url);
            var activate = Library().GetActivationDataAsync(url, "CODE-1", Machine);
            await Answer(listener, code, contentType, body);

            var error = await Assert.ThrowsAsync<CustomCommunicationException>(() => activate);
            Assert.Equal(expected, error.OperationStatus);
            Assert.Equal(code, (int)error.Response.StatusCode);
        }

        [Fact]
        public async Task Activation_data_that_is_not_signed_by_the_trusted_key_is_refused()
        {
            using var listener = Listen(out var url);
            var activate = Library().ActivateAsync(url, "CODE-1", Machine);
            await Answer(listener, 200, "application/json", "{\"activationData\":\"" + Token(null) + "\"}");

            var unsigned = await Assert.ThrowsAsync<LicenseSignatureValidationException>(() => activate);
            var otherKey = new SigningCredentials(new RsaSecurityKey(RSA.Create(2048)), SecurityAlgorithms.RsaSha256);
            var foreign = Assert.Throws<LicenseSignatureValidationException>(() => Library().ProcessOfflineActivationResponse(Token(otherKey), Machine));

            Assert.Equal(Status.LicenseSignatureValidationFailed, unsigned.OperationStatus);
            Assert.Equal("ERR1050", StatusDescription.Get(foreign.OperationStatus).BusinessErrorCode);
        }

        [Fact]
        public void Text_that_is_no_token_is_an_incompatible_format()
        {
            var error = Assert.Throws<IncompatibleLicenseFormatException>(() => Library().GetLicenseInfo("not-a-token", Machine));
            Assert.Equal(Status.IncompatibleLicenseFormat, error.OperationStatus);
        }

        [Fact]
        public async Task Deactivation_deletes_the_activation_with_the_code_and_model_data()
        {
            using var listener = Listen(out var url);
            var deactivate = Library().DeactivateAsync(url, "CODE-1", Machine, "a@b.c");
            var (method, path, body) = await Answer(listener, 200, null, "");
            await deactivate;

            Assert.Equal(("DELETE", "/api/license/activation"), (method, path));
            var sent = JObject.Parse(body);
            Assert.Equal("CODE-1", (string)sent["licenseCode"]);
            Assert.Equal("m-1", (string)sent["licensingModelData"]["machineId"]);
            Assert.Null(sent["email"]);
        }

        [Fact]
        public async Task Allocation_posts_the_email_to_the_product_and_type_route()
        {
            using var listener = Listen(out var url);
#pragma warning disable CS0618
            var allocate = Library().AllocateAsync(url, "a@b.c", "Studio/Trial");
#pragma warning restore CS0618
            var (method, path, body) = await Answer(listener, 500, null, "");

            var error = await Assert.ThrowsAsync<CustomCommunicationException>(() => allocate);
            Assert.Equal(("POST", "/api/dso/Studio/license/Trial", "{\"email\":\"a@b.c\"}"), (method, path, body));
            Assert.Equal(Status.GenericServerError, error.OperationStatus);
        }

        [Fact]
        public async Task A_server_that_cannot_be_reached_and_a_bad_address_fail_with_their_statuses()
        {
            using var listener = Listen(out var url);
            listener.Stop();

            var unreachable = await Assert.ThrowsAsync<ServerCommunicationException>(() => Library().DeactivateAsync(url, "CODE-1", Machine));
            var badAddress = await Assert.ThrowsAsync<GenericLicenseException>(() => Library().ActivateAsync("http://[", "CODE-1", Machine));

            Assert.Equal(Status.ServerConnectionFailure, unreachable.OperationStatus);
            Assert.Equal(Status.GenericError, badAddress.OperationStatus);
        }
    }
}
