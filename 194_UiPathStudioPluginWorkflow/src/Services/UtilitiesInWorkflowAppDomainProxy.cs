/*
 * Forwards requests for a workflow file's argument list to the inner service and returns its
 * WorkflowArgumentInfo sequence unchanged. No caching, validation or null check happens here, so
 * calls need a connected inner service.
 */
using System.Collections.Generic;
using UiPath.Project;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal class UtilitiesInWorkflowAppDomainProxy : MarshalByRefServiceProxyBase<IUtilitiesInWorkflowAppDomain>, IUtilitiesInWorkflowAppDomain
    {
        public UtilitiesInWorkflowAppDomainProxy(IAppDomainController controller) : base(controller)
        {
        }

        public IEnumerable<WorkflowArgumentInfo> GetWorkflowArguments(string filename)
        {
            return this.InnerService.GetWorkflowArguments(filename);
        }
    }
}
