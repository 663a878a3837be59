#if !ODATA7
using Microsoft.AspNetCore.OData.Routing.Controllers;
#endif

namespace UiPath.Orchestrator.Web.Common.Controllers
{
    /// <summary>
    /// Base of the OData API controllers. A part that routes with the 7.x OData package's attributes
    /// (ODATA7) takes the plain API controller base: the build's OData package is 9.x.
    /// </summary>
#if ODATA7
    public abstract class BaseODataController : UiApiController
#else
    public abstract class BaseODataController : ODataController
#endif
    {
    }
}
