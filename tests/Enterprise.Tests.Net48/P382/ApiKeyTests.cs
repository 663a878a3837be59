using System.Linq;
using System.Threading.Tasks;
using Enterprise.Tests.P316;
using UiPath.Activities.Api.Base;
using UiPath.Api;
using UiPath.OCR.Activities.Design.Utils;
using UiPath.Shared.Contracts;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Activities.Api.Analyzer;
using UiPath.Studio.Activities.Api.Settings;
using Xunit;

namespace Enterprise.Tests.P382
{
    /// <summary>
    /// The project-settings side takes an engine activity, which needs the workflow runtime that
    /// doesn't run here; the service side runs against a local server.
    /// </summary>
    public class ApiKeyTests
    {
        [Fact]
        public async Task The_key_is_asked_of_the_service_with_the_studio_address_and_token()
        {
            using (var server = new FakeServer(r => FakeServer.Json(200, "\"key-1\"")))
            {
                PropertySettings.ContractRetriever = feature => new DesignerContract(new DesignApi(server.Url, "SettingsV1"), feature);

                Assert.Equal("key-1", await ApiKeyUtils.GetApiKeyFromDuAppAsync());

                var request = server.Requests.Single();
                Assert.Equal("/api/DuApp/GetApiKey", request.Path);
                Assert.Equal("Bearer token-for-DocumentUnderstanding", request.Headers["Authorization"]);
            }
        }

        [Fact]
        public async Task There_is_no_key_without_the_settings_feature_or_when_the_service_fails()
        {
            using (var server = new FakeServer(r => FakeServer.Json(500, "{}")))
            {
                PropertySettings.ContractRetriever = feature => new DesignerContract(new DesignApi(server.Url, "OtherV1"), feature);
                Assert.Null(await ApiKeyUtils.GetApiKeyFromDuAppAsync());
                Assert.Empty(server.Requests);

                PropertySettings.ContractRetriever = feature => new DesignerContract(new DesignApi(server.Url, "SettingsV1"), feature);
                Assert.Null(await ApiKeyUtils.GetApiKeyFromDuAppAsync());
                Assert.Single(server.Requests);
            }
        }

        private sealed class DesignApi : IWorkflowDesignApi, IHasFeature, IAccessProvider
        {
            private readonly string _url;
            private readonly string _feature;

            public DesignApi(string url, string feature)
            {
                _url = url;
                _feature = feature;
            }

            public IAnalyzerConfigurationService WorkflowAnalyzerConfigService => null;
            public UiPath.Studio.Activities.Api.Mocking.IMockActivityService MockActivityService => null;
            public IActivityFactoryService ActivityFactory => null;
            public IWindowOperationsService WindowOperations => null;
            public IProjectPropertiesService ProjectPropertiesService => null;

            public IAccessProvider AccessProvider => this;

            public IDesignSettingsService Settings => null;

            public bool HasFeature(string feature) => feature == _feature;

            public Task<string> GetResourceUrl(string scope) => Task.FromResult(_url);

            public Task<string> GetAccessToken(string scope, bool force = false) => Task.FromResult("token-for-" + scope);
        }
    }
}
