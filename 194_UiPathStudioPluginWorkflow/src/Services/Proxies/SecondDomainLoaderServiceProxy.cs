/*
 * Forwards assembly loading requests from containers to the inner loader service. Each request is
 * wrapped in a telemetry operation scope named after the method.
 */
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Analytics.Helpers;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services.Proxies
{
    internal class SecondDomainLoaderServiceProxy : MarshalByRefServiceProxyBase<ISecondDomainLoaderService>, ISecondDomainLoaderService
    {
        private readonly ITelemetryProvider _telemetryProvider;

        public SecondDomainLoaderServiceProxy(IAppDomainController appDomainController, ITelemetryProvider telemetryProvider) : base(appDomainController)
        {
            _telemetryProvider = telemetryProvider;
        }

        public AppDomainAwaitable<bool> LoadFromContainerAsync(IAssemblyContainer assemblyContainer)
        {
            // The awaitable is returned without being awaited, so the scope is disposed right
            // away. It therefore covers starting the load, not its completion.
            using (_telemetryProvider.CreateTelemetryOperationScope(nameof(LoadFromContainerAsync)))
            {
                return InnerService.LoadFromContainerAsync(assemblyContainer);
            }
        }
    }
}
