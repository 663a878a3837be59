/*
 * Licensing handler that rebuilds its request handler whenever the API key changes. When a key is
 * supplied it returns null. When no key is supplied it uses the runtime's access provider and
 * returns platform authentication only for endpoints listed as ML skills; for any other endpoint
 * it throws. It also returns null when the runtime offers no access provider.
 */
using System;
using System.Activities;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DU.Integration.Orchestrator;
using UiPath.IntelligentOCR.Activities.Properties;
using UiPath.Shared.Contracts;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.Utils.DocumentUnderstandingClient;

namespace UiPath.IntelligentOCR.Activities.Utils
{
    internal class ApiKeyBasedLicensingHandler : CachingLicensingHandlerBase
    {
        private string _currentApiKey;

        protected override bool NeedToRefreshRequestHandler(string endpoint, string apiKey)
        {
            // This is ordinal string inequality, so switching between null and an empty key also
            // counts as a change.
            return _currentApiKey != apiKey;
        }

        protected override async Task<IRequestHandler> CreateRequestHandler(ActivityContext context, string endpoint, string apiKey, CancellationToken token)
        {
            // Recorded before the checks below. After the first successful creation, later calls
            // with the same key reuse the cached result, even when that result is null.
            _currentApiKey = apiKey;
            if (string.IsNullOrEmpty(apiKey))
            {
                var accessProvider = GetAccessProvider(context);
                if (accessProvider == null)
                {
                    return null;
                }

                // Without an API key, only an endpoint recognized as an ML skill may proceed.
                if (!await MlSkillUrlChecker.IsEndpointAnMlSkill(endpoint, accessProvider, token))
                {
                    throw new ArgumentException(UiPath_IntelligentOCR_Activities.NoApiKeyNoMlSkillErrorMessage);
                }
                
                return new PlatformAuthRequestHandler(accessProvider);
            }

            return null;
        }

        private static IAccessProvider GetAccessProvider(ActivityContext context)
        {
            // The access provider comes from the runtime's AccessProviderV1 contract. When that
            // contract is absent or unsupported, the method returns null.
            RuntimeContract runtimeContract = context.RuntimeContract("AccessProviderV1");
            if (runtimeContract == null || !runtimeContract.IsSupported())
            {
                return null;
            }

            return new RuntimeContractAccessProvider(runtimeContract);
        }
    }
}
