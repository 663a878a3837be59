using Microsoft.AspNet.OData.Builder;
using Microsoft.AspNetCore.Mvc;
using Microsoft.OData.ModelBuilder;
using UiPath.Orchestrator.CloudRobots.Model;

namespace UiPath.Orchestrator.CloudRobots
{
    /// <summary>
    /// The cloud robots' part of the OData model: the hypervisor's maintenance action, whose body
    /// holds the request under its parameter's name (<see cref="HypervisorMaintenanceRequest"/>).
    /// </summary>
    public class CloudRobotsModelConfiguration : IModelConfiguration
    {
        public void Apply(ODataModelBuilder builder, ApiVersion apiVersion)
        {
            builder.Action("RequestHypervisorMaintenance").Parameter<MaintenanceRequest>("request");
        }
    }
}
