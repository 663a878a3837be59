using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using UiPath.Orchestrator.Security.Auth;
using UiPath.Orchestrator.Security.Auth.MultiTenant;
using Xunit;

namespace Enterprise.Tests.P207
{
    public class BearerAndDiscoveryTests
    {
        [Fact]
        public void Bearer_authentication_is_told_by_the_first_value_of_the_named_header()
        {
            static (bool, string) Check(string header, string value)
            {
                var request = new DefaultHttpContext().Request;
                if (value != null)
                {
                    request.Headers[header] = new[] { value, "Bearer second" };
                }

                var isBearer = request.HasBearerAuthentication("X-Auth", out var authenticationHeader);
                return (isBearer, authenticationHeader?.Parameter);
            }

            Assert.Equal((true, "token-1"), Check("X-Auth", "bearer token-1"));
            // Another scheme is no bearer, but its header is handed back.
            Assert.Equal((false, "dXNlcjpwdw=="), Check("X-Auth", "Basic dXNlcjpwdw=="));
            Assert.Equal((false, null), Check("Authorization", "Bearer token-1"));
            Assert.Equal((false, null), Check("X-Auth", "Bearer a, b"));
        }

        [Fact]
        public async Task Discovery_per_authority_refuses_empty_and_plain_http_authorities()
        {
            var provider = new MultiTenantOpenIdConfigurationProvider();

            await Assert.ThrowsAsync<ArgumentNullException>(() => provider.GetConfigurationAsync(null, CancellationToken.None));
            await Assert.ThrowsAsync<ArgumentException>(() => provider.GetConfigurationAsync("", CancellationToken.None));
            // The discovery document is fetched over HTTPS only: nothing is requested here.
            var error = await Assert.ThrowsAsync<InvalidOperationException>(() =>
                provider.GetConfigurationAsync("http://localhost:1/identity", CancellationToken.None));
            Assert.Contains("http://localhost:1/identity/.well-known/openid-configuration", error.Message);

            provider.RequestRefresh("http://localhost:1/identity");
            provider.RequestRefresh("https://unknown.example");
            provider.RequestRefresh(" ");
        }
    }
}
