using Microsoft.AspNetCore.OData.Routing.Controllers;

namespace UiPath.Orchestrator.Web.Common.Controllers
{
    /// <summary>
    /// Base of the OData API controllers.
    /// </summary>
    public abstract class BaseODataController : ODataController
    {
    }
}
