/*
 * Lets a client fetch an anti-forgery cookie: the Token action has the injected ABP anti-forgery
 * manager set the cookie on the current HTTP context, shaped by the global authentication
 * settings.
 */
using Abp.Web.Security.AntiForgery;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Core.Authorization;
using UiPath.Orchestrator.Web.Common.Controllers;
using UiPath.Orchestrator.Web.Helpers;

namespace UiPath.Orchestrator.Controllers
{
    [Route("[controller]/[action]")]
    public class AntiForgeryController : BaseMvcController
    {
        private readonly IAbpAntiForgeryManager _antiForgeryManager;
        private readonly GlobalAuthenticationSettings _authSettings;
        public AntiForgeryController(IAbpAntiForgeryManager antiForgeryManager, IOptions<GlobalAuthenticationSettings> authSettings)
        {
            _antiForgeryManager = antiForgeryManager;
            _authSettings = authSettings.Value;
        }

        public IActionResult Token()
        {
            _antiForgeryManager.UiPathSetCookie(HttpContext, _authSettings);
            // The cookie travels in the response headers, so the body stays empty with status 204.
            return NoContent();
        }
    }
}
