/*
 * Remoting-reachable inspector that lists open workflow designers and their activities as
 * serializable description arrays. Initialize must run first to take the service locator from the
 * host. Each query then resolves IDesignerRepository afresh and runs its work inside
 * InspectionResultUtilities.ToInspectionResult with the flag set to true. The object never times
 * out under remoting and stays reachable until Dispose disconnects it.
 */
using System;
using System.Linq;
using System.Runtime.Remoting;
using UiPath.Automation.Plugin.Workflow.Satellite.Contracts;
using UiPath.Automation.Plugin.Workflow.Satellite.Models;
using UiPath.Automation.Plugin.Workflow.Satellite.Utilities;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.AutomationGateway.Contracts;
using UiPath.Studio.Plugin.AutomationGateway.Contracts.Utilities;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Automation.Plugin.Workflow.Satellite
{
    public sealed class GlobalWorkflowAppDomainInspector : MarshalByRefObject, IGlobalWorkflowAppDomainInspector, IInitializeWithServiceHost
    {
        /// <summary>
        /// Set only by Initialize, and both queries dereference it, so neither may be called
        /// earlier.
        /// </summary>
        private IServiceLocator _locator;
        private bool _isDisposed;

        public void Initialize(IServiceHost serviceHost)
        {
            _locator = (serviceHost as IServiceLocatorExposer).ServiceLocator;
        }

        public override object InitializeLifetimeService()
        {
            // A null lease means the remoting runtime never expires this proxy target, so its
            // lifetime ends only with Dispose.
            return null;
        }

        public IInspectionResult<DesignerDescription[]> GetOpenDesigners()
        {
            return InspectionResultUtilities.ToInspectionResult(() =>
                _locator.ResolveType<IDesignerRepository>().GetAllDesigners().Select(d => d.ToDescription()).ToArray(), true);
        }

        public IInspectionResult<ActivityInstanceDescription[]> GetAllActivities(string designerId = null)
        {
            return InspectionResultUtilities.ToInspectionResult(() =>
            {
                var designerRepo = _locator.ResolveType<IDesignerRepository>();

                // A null designerId falls back to the first designer from GetAllDesigners, and
                // First throws InvalidOperationException when no designer is open.
                var results = (designerId == null ? designerRepo.GetAllDesigners().First() : designerRepo.GetDesigner(designerId)).GetAllActivities().Select(mi => mi.ToDescription()).ToArray();

                return results;
            }, true);
        }


        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Performs dispose logic on the first invocation.
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
        {
            // This guard makes repeated Dispose calls return early, so RemotingServices.Disconnect
            // runs only once.
            if (_isDisposed)
            {
                return;
            }
            RemotingServices.Disconnect(this);
            _isDisposed = true;
        }
    }
}
