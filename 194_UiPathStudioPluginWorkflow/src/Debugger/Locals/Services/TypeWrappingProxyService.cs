/*
 * Forwards type-wrapper lookups to the ITypeWrappingService held as InnerService. When
 * InnerService is null or returns null, both methods return a new empty TypeWrapper, so callers
 * always get an object back.
 */
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Locals.Services
{
    class TypeWrappingProxyService : MarshalByRefServiceProxyBase<ITypeWrappingService>, ITypeWrappingService
    {
        public TypeWrappingProxyService(IAppDomainController appDomainController) : base(appDomainController)
        {
        }

        public Models.TypeWrapper GetTypeWrapper(string fullTypeName)
        {
            return InnerService?.GetTypeWrapper(fullTypeName) ?? new Models.TypeWrapper();
        }

        public Models.TypeWrapper GetElementType(string parentFullTypeName)
        {
            return InnerService?.GetElementType(parentFullTypeName) ?? new Models.TypeWrapper();
        }
    }
}
