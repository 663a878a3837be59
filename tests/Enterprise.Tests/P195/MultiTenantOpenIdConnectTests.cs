using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using UiPath.AspNetCore.Authentication.OpenIdConnect;
using UiPath.AspNetCore.Authentication.OpenIdConnect.MultiTenant;
using UiPath.IdentityServer.Application.Settings;
using Xunit;

namespace Enterprise.Tests.P195
{
    public class MultiTenantOpenIdConnectTests
    {
        [Fact]
        public void The_monitor_serves_a_copy_of_the_options_under_the_oidc_scheme_only()
        {
            var source = new OpenIdConnectOptions
            {
                ClientId = "client", Authority = "https://login.microsoftonline.com/t", ResponseType = "code id_token",
                MultiTenantOptionsCacheExpirationInMinutes = 1440, SaveOidcStateInDistributedCache = true,
            };
            source.Scope.Add("email");

            var monitor = new MultiTenantOptionMonitor(source);
            source.Scope.Add("offline_access");

            var options = monitor.Get("oidc");
            Assert.NotSame(source, options);
            Assert.Equal(("client", "https://login.microsoftonline.com/t", 1440d, true),
                (options.ClientId, options.Authority, options.MultiTenantOptionsCacheExpirationInMinutes.Value, options.SaveOidcStateInDistributedCache));
            Assert.Contains("email", options.Scope);
            Assert.DoesNotContain("offline_access", options.Scope);
            Assert.Throws<Exception>(() => monitor.Get("Cookies"));
        }

        [Fact]
        public async Task The_discovery_policy_retries_invalid_operations_as_often_as_set_and_nothing_else()
        {
            static PolicyHelper Helper(int count) => new PolicyHelper(Options.Create(new AppSettings { RemoteDiscoveryDocumentRetryCount = count }));
            var calls = 0;

            await Assert.ThrowsAsync<InvalidOperationException>(() => Helper(0).RemoteOpenIdConfigPolicy.ExecuteAsync(() => { calls++; throw new InvalidOperationException(); }));
            Assert.Equal(1, calls);

            calls = 0;
            await Assert.ThrowsAsync<InvalidOperationException>(() => Helper(1).RemoteOpenIdConfigPolicy.ExecuteAsync(() => { calls++; throw new InvalidOperationException(); }));
            Assert.Equal(2, calls);

            calls = 0;
            await Assert.ThrowsAsync<TimeoutException>(() => Helper(1).RemoteOpenIdConfigPolicy.ExecuteAsync(() => { calls++; throw new TimeoutException(); }));
            Assert.Equal(1, calls);
        }
    }
}
