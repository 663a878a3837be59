/*
 * Copies the shell's current application version onto the connected inner service. The copy
 * happens in the after-connect hook, so the value is taken from the local application info service
 * each time the proxy connects.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services.Proxies
{
    internal class ApplicationInfoServiceProxy : MarshalByRefServiceProxyBase<IAppdomainApplicationInfoProxy>
    {
        private readonly IApplicationInfoService _applicationInfoService;
        
        public ApplicationInfoServiceProxy(IAppDomainController appDomainController, IApplicationInfoService applicationInfoService) : base(appDomainController) => _applicationInfoService = applicationInfoService;
        
        protected override void OnAfterConnectToInnerService()
        {
            base.OnAfterConnectToInnerService();
            // This runs after the base hook, so InnerService is already assigned. This class sets
            // the value only here; it does not keep it in sync afterwards.
            InnerService.CurrentVersion = _applicationInfoService.CurrentVersion;
        }
    }
}
