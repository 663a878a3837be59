namespace UiPath.Orchestrator.Web.Common.Controllers
{
    /// <summary>
    /// Base of the controllers that serve the OData API.
    /// </summary>
    public abstract class BaseODataController : UiApiController
    {
    }
}
