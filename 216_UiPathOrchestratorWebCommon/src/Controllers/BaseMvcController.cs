using Microsoft.AspNetCore.Mvc;

namespace UiPath.Orchestrator.Web.Common.Controllers
{
    /// <summary>
    /// Base of the controllers that serve browser pages (cookie sign-in), as opposed to the API.
    /// </summary>
    public abstract class BaseMvcController : Controller
    {
    }
}
