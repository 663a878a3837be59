/*
 * Receives the error id that identity server redirects to and looks up that error's context. The
 * browser is then sent to the frontend home page, carrying the error code and id when a context
 * was found.
 */
using System.Threading.Tasks;
using IdentityServer4.Models;
using IdentityServer4.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Application.Settings;

namespace UiPath.IdentityServer.Web.Controllers.UI
{
    /// <summary>
    /// Handles errors reported by the identity server and forwards them to the UI.
    /// </summary>
    [Route("ui/[controller]")]
    public class ErrorController : BaseUiController
    {
        private readonly IIdentityServerInteractionService _interaction;
        private readonly ILogger<ErrorController> _logger;

        public ErrorController(
            IOptions<AppSettings> appSettings,
            IIdentityServerInteractionService interaction,
            ILogger<ErrorController> logger
        )
            : base(appSettings)
        {
            _interaction = interaction;
            _logger = logger;
        }

        /// <summary>
        /// Shows the error page
        /// </summary>
        [HttpGet("Error")]
        public async Task<IActionResult> Error(string errorId)
        {
            // An id with no stored context yields null. That case is logged only at information
            // level, and the user goes home with no error shown.
            ErrorMessage errorMessage = await _interaction.GetErrorContextAsync(errorId);
            if (errorMessage == null)
            {
                _logger.LogInformation("No message found for the specified error id {errorId}", errorId);
                return RedirectToHome();
            }

            _logger.LogError("Got an IS4 error with id {errorId}, details: {@error}", errorId, errorMessage);
            // Only the error code and id reach the UI; the full message and its details stay in
            // the log.
            return RedirectToHomeWithError(errorMessage.Error, errorId);
        }
    }
}
