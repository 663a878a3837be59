/*
 * Licensing handler keyed on the endpoint rather than the API key, which it ignores. It returns
 * platform authentication only when the runtime provides an access provider and the endpoint
 * matches an ML skill. In every other case it returns null and never throws.
 */
using System.Activities;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DU.Integration.Orchestrator;
using UiPath.Shared.Contracts;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.Utils.DocumentUnderstandingClient;

namespace UiPath.IntelligentOCR.Activities.Utils
{
    internal class EndpointBasedLicensingHandler : CachingLicensingHandlerBase
    {
        private string _currentEndpoint;

        protected override bool NeedToRefreshRequestHandler(string endpoint, string apiKey)
        {
            return _currentEndpoint != endpoint;
        }

        protected override async Task<IRequestHandler> CreateRequestHandler(ActivityContext context, string endpoint, string apiKey, CancellationToken token)
        {
            // Stored before the checks, so repeated calls with the same endpoint reuse the cached
            // handler or the cached null.
            _currentEndpoint = endpoint;
            RuntimeContract runtimeContract = context.RuntimeContract("AccessProviderV1");
            if (runtimeContract == null || !runtimeContract.IsSupported())
            {
                return null;
            }

            RuntimeContractAccessProvider accessProvider = new RuntimeContractAccessProvider(runtimeContract);
            if (await MlSkillUrlChecker.IsEndpointAnMlSkill(endpoint, accessProvider, token))
            {
                return new PlatformAuthRequestHandler(accessProvider);
            }

            return null;
        }
    }
}
