/*
 * Base for remotable proxies that need the application domain controller; it stores the controller
 * for derived classes.
 */
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    public abstract class MarshalByRefProxyBase : MarshalByRefServiceBase
    {
        protected readonly IAppDomainController _appDomainController;

        protected MarshalByRefProxyBase(IAppDomainController appDomainController)
        {
            _appDomainController = appDomainController;
        }
    }
}
