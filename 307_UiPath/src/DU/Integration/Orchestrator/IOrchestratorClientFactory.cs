/*
 * Builds an Orchestrator web API client asynchronously from an access provider and the current
 * workflow runtime.
 */
using System.Threading.Tasks;
using UiPath.Activities.Contracts;
using UiPath.Orchestrator.Client;

namespace UiPath.DU.Integration.Orchestrator
{
    public interface IOrchestratorClientFactory
    {
        Task<IUiPathWebApi> GetClient(IAccessProvider accessProvider, IWorkflowRuntime workflowRuntime);
    }
}
