using Abp.AspNetCore.Mvc.Controllers;

namespace UiPath.Orchestrator.Web.Common.Controllers
{
    /// <summary>
    /// Base of the API controllers: the framework's controller, with the session, logger and
    /// settings it hands in.
    /// </summary>
    public abstract class UiApiController : AbpController
    {
    }
}
