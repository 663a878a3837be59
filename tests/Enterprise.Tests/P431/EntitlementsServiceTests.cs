using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Activities.Api.Workflow;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.OnlineServices.Services;
using Xunit;

namespace Enterprise.Tests.P431
{
    public class EntitlementsServiceTests
    {
        [Fact]
        public async Task EntitlementIsFetchedFromTheOrganizationsAddressOnceAndCached()
        {
            var client = new CloudClient();
            var service = new EntitlementsService(client, new ConnectionSettingsService());

            var first = await service.GetEntitlement("Autopilot");
            var second = await service.GetEntitlement("Autopilot");

            Assert.Equal(new[] { "https://cloud.test/org-1/entitlements/org-1/Autopilot" }, client.Requests);
            Assert.True(first.IsSet);
            Assert.Equal("{\"tier\":\"pro\"}", first.MetadataJson);
            Assert.Same(first, second);
        }

        [Fact]
        public async Task GoneIsCachedAsUnsetUntilTheConnectionChanges()
        {
            var client = new CloudClient { Failure = new CloudHttpException(HttpStatusCode.Gone, "Gone") };
            var connection = new ConnectionSettingsService();
            var service = new EntitlementsService(client, connection);

            var first = await service.GetEntitlement("Autopilot");
            await service.GetEntitlement("Autopilot");
            Assert.False(first.IsSet);
            Assert.Null(first.MetadataJson);
            Assert.Single(client.Requests);

            client.Failure = null;
            connection.Change();

            Assert.True((await service.GetEntitlement("Autopilot")).IsSet);
            Assert.Equal(2, client.Requests.Count);
        }

        [Fact]
        public async Task OtherFailuresAreNotCachedAndTheNextCallAsksAgain()
        {
            var client = new CloudClient { Failure = new CloudHttpException(HttpStatusCode.ServiceUnavailable, "Unavailable") };
            var service = new EntitlementsService(client, new ConnectionSettingsService());

            Assert.False((await service.GetEntitlement("Autopilot")).IsSet);
            client.Failure = new HttpRequestException("no route");
            Assert.False((await service.GetEntitlement("Autopilot")).IsSet);
            client.Failure = null;

            Assert.True((await service.GetEntitlement("Autopilot")).IsSet);
            Assert.Equal(3, client.Requests.Count);
        }

        private sealed class ConnectionSettings : IOnlineServicesConnectionSettings
        {
            public string UserEmailAddress => null;
            public string UserFirstName => null;
            public string OrganizationId => "org-1";
            public OnlineServicesUrls OnlineServicesUrls { get; } = new OnlineServicesUrls { EntitlementsApiUrl = "entitlements/{0}/{1}" };
            public string GetAppUrl(string relativeUrl) => "https://cloud.test/" + OrganizationId + "/" + relativeUrl;
            public bool HasData => true;
            public string ServerUrl => "https://cloud.test/" + OrganizationId + "/tenant";
            public bool IsCloud => true;
            public string BearerToken => null;
            public string Organization => OrganizationId;
            public ConnectionStatus Status => ConnectionStatus.Connected;
            public string TenantId => null;
            public string Tenant => "tenant";
        }

        private sealed class ConnectionSettingsService : IConnectionSettingsService
        {
            public event EventHandler<ConnectionStatusEventArgs> ConnectionChanged;
            public event EventHandler<ConnectionStatusEventArgs> StatusChanged;
            public ConnectionStatus Status => ConnectionStatus.Connected;
            public Task<IOnlineServicesConnectionSettings> GetCurrentSettings(CancellationToken cancellationToken = default) => Task.FromResult<IOnlineServicesConnectionSettings>(new ConnectionSettings());
            public Task<IOnlineServicesConnectionSettings> GetSettingsAsync() => GetCurrentSettings();
            public Task<IOnlineServicesConnectionSettings> RefreshAsync(Func<bool> confirmNewServerUrl = null, CancellationToken cancellationToken = default) => GetCurrentSettings();
            public void Change() => ConnectionChanged?.Invoke(this, new ConnectionStatusEventArgs());
        }

        private sealed class CloudClient : ICloudApiClient
        {
            public System.Threading.Tasks.Task DeleteAsync(System.Uri uri) => System.Threading.Tasks.Task.CompletedTask;
            public void SetStatusCodeHandler(System.Func<System.Net.Http.HttpResponseMessage, System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage>> handler) { }
            public void AddDefaultRequestHeader(string name, string value) { }
            public List<string> Requests { get; } = new List<string>();
            public Exception Failure { get; set; }

            public Task<HttpResponseMessage> GetAsync(string url)
            {
                Requests.Add(url);
                if (Failure != null)
                    throw Failure;
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("{\"tier\":\"pro\"}") });
            }

            public Task<T> RequestAsync<T>(Uri uri, HttpMethod method, HttpContent content, TimeSpan timeout, IDictionary<string, string> headers, CancellationToken cancellationToken = default)
                => throw new NotSupportedException();
        }
    }
}
