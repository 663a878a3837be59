/*
 * Answers designer and activity queries from an injected designer repository, and also provides a
 * proxy that sends the same two queries through RemoteExecute. The local inspector runs each query
 * inside InspectionResultUtilities.ToInspectionResult and wraps the result in an already-completed
 * task, so the work happens synchronously when the method is called.
 */
using System.Linq;
using System.Threading.Tasks;
using UiPath.Automation.Plugin.Workflow.Satellite.Contracts;
using UiPath.Automation.Plugin.Workflow.Satellite.Models;
using UiPath.Automation.Plugin.Workflow.Satellite.Utilities;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Ipc.Shared.Services;
using UiPath.Studio.Plugin.AutomationGateway.Contracts;
using UiPath.Studio.Plugin.AutomationGateway.Contracts.Utilities;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
namespace UiPath.Automation.Plugin.Workflow.Satellite
{
    public sealed class GlobalProjectProcessInspector : IGlobalProjectProcessInspector
    {
        /// <summary>
        /// Set once by the constructor and read by both queries.
        /// </summary>
        private readonly IDesignerRepository _designerRepository;
        public GlobalProjectProcessInspector(IDesignerRepository designerRepository)
        {
            _designerRepository = designerRepository;
        }
        public Task<InspectionResult<DesignerDescription[]>> GetOpenDesigners()
        {
            return Task.FromResult(InspectionResultUtilities.ToInspectionResult(() =>
            {
                // ToArray forces the lazy Select to run inside the wrapped lambda, so enumeration
                // and conversion happen within ToInspectionResult and not later on.
                return _designerRepository.GetAllDesigners().Select(d => d.ToDescription()).ToArray();
            }));
        }
        public Task<InspectionResult<ActivityInstanceDescription[]>> GetAllActivities(string designerId = default)
        {
            return Task.FromResult(InspectionResultUtilities.ToInspectionResult(() =>
            {
                // Only a null designerId selects the first designer, and First throws if the
                // repository has none. An empty string is not null, so it goes to GetDesigner.
                var index = designerId is null
                    ? _designerRepository.GetAllDesigners().First()
                    : _designerRepository.GetDesigner(designerId);
                return index.GetAllActivities().Select(mi => mi.ToDescription()).ToArray();
            }));
        }
    }
    public sealed class GlobalProjectProcessInspectorShellEndpoint : IpcProxyBase<IGlobalProjectProcessInspector>, IGlobalProjectProcessInspector
    {
        public GlobalProjectProcessInspectorShellEndpoint() : base((IProcessObserverEvents)null)
        {
        }
        public Task<InspectionResult<ActivityInstanceDescription[]>> GetAllActivities(string designerId = default)
        {
            // designerId is passed through even when null, which leaves the choice of a default
            // designer to the instance that receives the call.
            return RemoteExecute(s => s.GetAllActivities(designerId), nameof(GetAllActivities));
        }
        public Task<InspectionResult<DesignerDescription[]>> GetOpenDesigners()
        {
            return RemoteExecute(s => s.GetOpenDesigners(), nameof(GetOpenDesigners));
        }
    }
}
