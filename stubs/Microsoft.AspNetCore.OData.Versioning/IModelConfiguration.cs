// Stand-in for the API versioning library for OData: the contract of a class that adds its part of
// the entity data model to the model builder of an API version.
using Microsoft.AspNetCore.Mvc;
using Microsoft.OData.ModelBuilder;

namespace Microsoft.AspNet.OData.Builder
{
    public interface IModelConfiguration
    {
        void Apply(ODataModelBuilder builder, ApiVersion apiVersion);
    }
}
