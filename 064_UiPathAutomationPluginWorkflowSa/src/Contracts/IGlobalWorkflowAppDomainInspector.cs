using System;
using UiPath.Automation.Plugin.Workflow.Satellite.Models;
using UiPath.Studio.Plugin.AutomationGateway.Contracts;

namespace UiPath.Automation.Plugin.Workflow.Satellite.Contracts
{
    /// <summary>
    /// Defines operations retrieving information from the current studio application domain
    /// </summary>
    public interface IGlobalWorkflowAppDomainInspector : IDisposable
    {
        IInspectionResult<DesignerDescription[]> GetOpenDesigners();
        /// <summary>
        /// With no designerId, the implementation inspects the first open designer.
        /// </summary>
        IInspectionResult<ActivityInstanceDescription[]> GetAllActivities(string designerId = null);
    }
}
