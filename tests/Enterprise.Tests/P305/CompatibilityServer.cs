using System;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using UiPath.Orchestrator.Application.Robot.Interfaces;
using UiPath.Orchestrator.Core.Communication;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Web.SignalR.BackwardsCompatibility;

namespace Enterprise.Tests.P305
{
    /// <summary>
    /// A web host joined the way the extensions join it, with the host's own registrations:
    /// data protection, a feature checker and a robot authenticator that knows one key.
    /// </summary>
    internal static class CompatibilityServer
    {
        public const string LicenseKey = "ROBOT-KEY-1";
        public const string HubData = "[{\"Name\":\"SignalrEventHub\"}]";

        public static Task<IHost> StartAsync(IRedisConnector redis = null,
            Action<AspNetSignalRCompatibilityOptions> options = null) =>
            new HostBuilder().ConfigureWebHost(web => web.UseTestServer()
                .ConfigureServices(services =>
                {
                    services.AddSingleton<IDataProtectionProvider>(new EphemeralDataProtectionProvider());
                    services.AddSingleton<IUiFeatureChecker>(new FeatureChecker());
                    services.AddSingleton<IRobotAuthenticator>(new RobotAuthenticator());
                    if (redis != null)
                    {
                        services.AddSingleton(redis);
                    }
                    services.AddAspNetSignalRCompatibility();
                    services.Configure(options ?? (_ => { }));
                })
                .Configure(app => app.UseAspNetSignalRCompatibility())).StartAsync();

        public static HttpRequestMessage Request(HttpMethod method, string pathAndQuery, string licenseKey = LicenseKey)
        {
            var request = new HttpRequestMessage(method, AspNetSignalRCompatibilityExtensions.ConnectionPath + pathAndQuery);
            if (licenseKey != null)
            {
                request.Headers.Add("X-ROBOT-LICENSE", licenseKey);
            }
            return request;
        }

        /// <summary>
        /// Negotiates as the robot and gives back the query that its later calls carry.
        /// </summary>
        public static async Task<string> NegotiateAsync(HttpClient client)
        {
            var response = await client.SendAsync(Request(HttpMethod.Get, "/negotiate?clientProtocol=1.5&connectionData=" + Uri.EscapeDataString(HubData)));
            response.EnsureSuccessStatusCode();
            using var negotiate = JsonDocument.Parse(await response.Content.ReadAsStringAsync());
            var token = negotiate.RootElement.GetProperty("ConnectionToken").GetString();
            return "transport=longPolling&connectionData=" + Uri.EscapeDataString(HubData) + "&connectionToken=" + Uri.EscapeDataString(token);
        }

        private sealed class FeatureChecker : IUiFeatureChecker
        {
            public Task<bool> IsApplicationFeatureEnabledAsync(string featureName) =>
                Task.FromResult(featureName == "Scalability.SignalR.AspNetSignalRCompatibility.Enabled");

            public Task<bool> IsEnabledAsync(string featureName) => throw new NotSupportedException();

            public Task<int> GetApplicationFeatureValueAsync(string featureName) => throw new NotSupportedException();
        }

        private sealed class RobotAuthenticator : IRobotAuthenticator
        {
            public Task<RobotAuthorizationResult> AuthorizeAsync(string licenseKey) =>
                Task.FromResult(new RobotAuthorizationResult { Success = licenseKey == LicenseKey });

            public Task<UiPath.Orchestrator.Core.Model.Sessions.RobotLoginContext> GetLoginContextAsync(string licenseKey) => throw new NotSupportedException();
        }
    }
}
