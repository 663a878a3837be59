/*
 * Plugs the AiFabric OData model into API versioning: Apply adds the same entity sets and
 * operations for every API version it is called with.
 */
using Microsoft.AspNet.OData.Builder;
using Microsoft.OData.ModelBuilder;
using Microsoft.AspNetCore.Mvc;

namespace UiPath.Orchestrator.AiFabric
{
    public class AllConfigurations : IModelConfiguration
    {
        public void Apply(ODataModelBuilder builder, ApiVersion apiVersion)
        {
            AiFabricODataConfig.ConfigureModelBuilder(builder);
        }
    }
}
