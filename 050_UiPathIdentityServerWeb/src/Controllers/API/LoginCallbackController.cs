/*
 * Answers the client with the return URL it may go to after login, echoing the URL back only when
 * IdentityServer4's interaction service accepts it.
 */
using IdentityServer4.Services;
using UiPath.IdentityServer.Web.Attributes;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace UiPath.IdentityServer.Web.Controllers.API
{
    [Route("api/[controller]")]
    [ApiController]
    [ValidateModel]
    public class LoginCallbackController : ControllerBase
    {
        private readonly ILogger<LoginCallbackController> _logger;
        private readonly IIdentityServerInteractionService _interactionService;

        public LoginCallbackController(ILogger<LoginCallbackController> logger,
            IIdentityServerInteractionService interactionService)
        {
            _logger = logger;
            _interactionService = interactionService;
        }

        /// <summary>
        /// Return the return url from the login form.
        /// Validator for that.
        /// </summary>
        [HttpGet]
        [ApiExplorerSettings(IgnoreApi = true)]
        public ActionResult RedirectToReturnUrl(string returnUrl)
        {
            // The checks run in order. An accepted URL is echoed back. Otherwise, a null or empty
            // URL gives an empty URL with 200, and so does a local URL that was not accepted.
            // Anything else is logged as an error and gets 401.
            var isValidReturnUrl = _interactionService.IsValidReturnUrl(returnUrl);

            if (isValidReturnUrl)
            {
                return Ok(new { returnUrl });
            }

            if (string.IsNullOrEmpty(returnUrl))
            {
                _logger.LogInformation("LoginCallback: returnUrl was null or empty");
                return Ok(new { returnUrl = string.Empty });
            }

            // Url.IsLocalUrl accepts paths rooted in this site, such as /account, but not an
            // absolute URL with a scheme and host. The latter falls through to the 401.
            if (Url.IsLocalUrl(returnUrl))
            {
                _logger.LogInformation("LoginCallback: returnUrl {returnUrl} was not validated", returnUrl);
                return Ok(new { returnUrl = string.Empty });
            }

            _logger.LogError("Invalid return url {returnUrl} request", returnUrl);
            return Unauthorized("Invalid return URL");
        }
    }
}
