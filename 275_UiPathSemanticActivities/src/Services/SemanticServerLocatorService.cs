/*
 * Resolves the base URL of the semantic proxy, either from the configured environment or from the
 * access provider's services base URL.
 */
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Services
{
    internal class SemanticServerLocatorService : ISemanticServerLocatorService
    {
        private readonly IAccessProviderService _accessProviderService;
        private readonly IConfigService _configService;

        public SemanticServerLocatorService(IAccessProviderService accessProviderService, IConfigService configService)
        {
            _accessProviderService = accessProviderService;
            _configService = configService;
        }

        /// <summary>
        /// The config service is used only outside integrated mode and only when it is a different
        /// object from the ActivitiesConfigService singleton.
        /// </summary>
        public bool UsesConfigService => !_isIntegratedMode && _configService != ActivitiesConfigService.Instance;

        private bool _isIntegratedMode;

        /// <summary>
        /// There is no member that turns integrated mode back off.
        /// </summary>
        public void EnableIntegratedMode() => _isIntegratedMode = true;

        public async Task<string> GetServerURLAsync()
        {
            if (UsesConfigService)
            {
                return HttpClientUtils.GetProxyUrl(_configService.Get().Settings.Environment);
            }

            var url = await _accessProviderService.GetServicesBaseUrlAsync(true);

            // An empty or null base URL falls back to the production proxy URL. Otherwise the
            // proxy path is appended, so "base" becomes "base/semanticproxy_/api/".
            if (string.IsNullOrEmpty(url))
            {
                url = HttpClientUtils.GetProxyUrl(EnvironmentVersion.Production);
            }
            else
            {
                url += "/semanticproxy_/api/";
            }

            return url;
        }
    }
}
