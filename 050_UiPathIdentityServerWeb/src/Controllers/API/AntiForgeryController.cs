/*
 * Hands antiforgery tokens to script clients. Each endpoint has the antiforgery service issue a
 * token set, then copies the request token into a cookie the client can read and echo back. The
 * plain endpoint is open to any caller, while the Swagger variant requires a JWT bearer login.
 * Both skip antiforgery validation themselves and answer 204 with no body.
 */
using Microsoft.AspNetCore.Antiforgery;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using UiPath.IdentityServer.Web.Security.Antiforgery;

namespace UiPath.IdentityServer.Web.Controllers.API
{
    /// <summary>
    /// Issues secure antiforgery token for easy JS consume.
    /// For more information read https://docs.microsoft.com/en-us/aspnet/core/security/anti-request-forgery?view=aspnetcore-2.0
    /// </summary>
    /// <seealso cref="Microsoft.AspNetCore.Mvc.Controller" />
    [Route("api/[controller]")]
    [ApiController]
    public class AntiForgeryController : Controller
    {
        private readonly IAntiforgery _antiForgery;

        public AntiForgeryController(IAntiforgery antiForgery)
        {
            _antiForgery = antiForgery;
        }

        /// <summary>
        /// Generate antiforgery tokens used to validate request made using <see cref="AntiForgeryController"/>.
        /// </summary>
        [HttpGet("generate")]
        [IgnoreAntiforgeryToken]
        public IActionResult Generate()
        {
            return GenerateToken();
        }

        [Authorize(AuthenticationSchemes = JwtBearerDefaults.AuthenticationScheme)]
        [HttpGet("generateswagger")]
        [IgnoreAntiforgeryToken]
        public IActionResult GenerateForSwagger()
        {
            return GenerateToken();
        }

        private IActionResult GenerateToken()
        {
            // HttpOnly is off so page script can read the token. The cookie is scoped to /identity
            // and marked Secure only when the request came over HTTPS.
            var cookieOptions = new CookieOptions { HttpOnly = false, Path = "/identity", Secure = this.Request.IsHttps };
            // GetAndStoreTokens also sets the framework's own cookie token on the response; the
            // request token is the half the client sends back with its requests.
            AntiforgeryTokenSet tokens = _antiForgery.GetAndStoreTokens(this.HttpContext);
            this.Response.Cookies.Append(Antiforgery.CookieName, tokens.RequestToken, cookieOptions);

            return this.NoContent();
        }
    }
}
