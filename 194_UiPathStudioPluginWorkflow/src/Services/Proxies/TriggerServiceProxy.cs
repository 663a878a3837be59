/*
 * Forwards CanBeSetAsMain to the ITriggerServiceProjectEndpoint through the base class's
 * RemoteExecute, which receives the call as a lambda together with the method name. The base is
 * built from the injected project process controller.
 */
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services;
using UiPath.Studio.Project.Client.Ipc.Services;

namespace UiPath.Studio.Plugin.Workflow.Services.Proxies
{
   internal class TriggerServiceProxy : OneWayShellEndpointBase<ITriggerServiceProjectEndpoint>, ITriggerServiceProxy
   {
      public TriggerServiceProxy(IProjectProcessController appDomainController) : base(appDomainController)
      {
      }

      public Task<bool> CanBeSetAsMain(string mainWorkflowFilePath, string workflowFilePath)
      {
         return RemoteExecute(s => s.CanBeSetAsMain(mainWorkflowFilePath, workflowFilePath), nameof(CanBeSetAsMain));
      }
   }
}
