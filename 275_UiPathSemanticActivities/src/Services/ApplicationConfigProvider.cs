/*
 * Resolves the configuration to use for a target application. Every call refreshes the config
 * service first. If the application key matches a hardcoded per-domain override, that override
 * JSON is merged onto the base config; otherwise the base config is returned as is. Browser
 * requests are keyed by the registrable domain of their URL, while native-browser requests keep
 * the application name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Services
{
    internal class ApplicationConfigProvider : IApplicationConfigProvider
    {
        private readonly IConfigService _configService;
        private readonly IDomainParserService _domainParserService;
        /// <summary>
        /// Lookups use the dictionary's default ordinal, case-sensitive comparer, so the key must
        /// equal the domain exactly. Both entries turn off DOM relation anchors and CV element
        /// detection for their domain.
        /// </summary>
        private readonly Dictionary<string, string> _overrides = new()
        {
            { "mediaecosystem.io", "{ 'domExtractor': { 'enableDOMRelationsAnchors': false, 'enableCVElementDetection': false } }" },
            { "telsaren.com", "{ 'domExtractor': { 'enableDOMRelationsAnchors': false, 'enableCVElementDetection': false } }" },
        };

        public ApplicationConfigProvider(
            IDomainParserService domainParserService,
            IConfigService configService)
        {
            _domainParserService = domainParserService;
            _configService = configService;
        }

        public Task<Config> GetConfiguration(string application)
        {
            // Refresh runs before either branch, so the merged result and the plain result both
            // start from the latest stored settings.
            _configService.Refresh();

            // A null or whitespace application skips the lookup, which also keeps a null key away
            // from TryGetValue, where it would throw.
            if (!string.IsNullOrWhiteSpace(application) && _overrides.TryGetValue(application, out var json))
            {
                return Task.FromResult(_configService.MergeWith(json));
            }

            return Task.FromResult(_configService.Get());
        }

        public Task<Config> GetConfiguration(IndicateElementData requestIndicateData)
        {
            var application = requestIndicateData?.Application;
            // With a null request, `?.BrowserType` is null rather than NativeBrowser, so the
            // domain branch runs with a null URL.
            if (requestIndicateData?.BrowserType != NBrowserType.NativeBrowser)
            {
                application = _domainParserService.GetRegistrableDomain(requestIndicateData?.Url);
            }

            return GetConfiguration(application);
        }
    }
}
