/*
 * Plugin hook that resolves WebViewPanelsService while proxies are initialized, so its event
 * subscriptions exist from then on; RegisterTools does nothing.
 */
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;

namespace UiPath.Studio.WebViewPanels.Services
{
    class WorkflowPluginServiceLoader : IWorkflowPluginServiceLoader
    {
        public void InitializeProxies(IServiceResolver serviceResolver, IProfile profile)
        {
            serviceResolver.ResolveType<WebViewPanelsService>();
        }

        public async void RegisterTools(IServiceResolver serviceResolver, IProfile profile)
        { }
    }
}
