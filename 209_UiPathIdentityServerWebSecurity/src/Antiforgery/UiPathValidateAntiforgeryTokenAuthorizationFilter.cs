/*
 * Checks the antiforgery token in MVC's authorization stage. The filter is a singleton, supplied
 * by the attribute's CreateInstance. A request is checked only if this filter is the most
 * effective IAntiforgeryPolicy and ShouldValidate agrees. A failed check does not throw or return
 * 400. The action's result is set to a redirect instead, so the action does not run.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Antiforgery;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Web.Security.Extensions;

namespace UiPath.IdentityServer.Web.Security.Antiforgery
{
    internal class UiPathValidateAntiforgeryTokenAuthorizationFilter
        : IAsyncAuthorizationFilter, IAntiforgeryPolicy
    {
        private readonly AntiforgeryOptions _antiforgeryOptions;
        private readonly UiPathAntiforgeryConfiguration _antiforgeryConfiguration;
        private readonly string _redirectUrl;
        private readonly IAntiforgery _antiforgery;
        private readonly ILogger _logger;

        public UiPathValidateAntiforgeryTokenAuthorizationFilter(
            IAntiforgery antiforgery,
            ILoggerFactory loggerFactory,
            IOptions<AntiforgeryOptions> antiforgeryOptions,
            UiPathAntiforgeryConfiguration antiforgeryConfiguration,
            IOptions<AppSettings> appSettings)
        {
            _antiforgeryOptions = antiforgeryOptions.Value;
            _antiforgeryConfiguration = antiforgeryConfiguration;
            _antiforgery = antiforgery;
            _logger = loggerFactory.CreateLogger(GetType());
            var settings = appSettings.Value;
            // Uses the first value that is not null. With no FailedLoginRedirectUrl and an
            // OrchestratorUrl set, it redirects there.
            _redirectUrl = settings.FailedLoginRedirectUrl ??
                           settings.OrchestratorUrl ??
                           settings.IdentityServerAddress;
        }

        public async Task OnAuthorizationAsync(AuthorizationFilterContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            // If a policy filter nearer the action applies, this one defers to it and does no
            // validation.
            if (!context.IsEffectivePolicy<IAntiforgeryPolicy>(this))
            {
                _logger.LogInformation(
                    "NotMostEffectiveFilter {0}",
                    typeof(IAntiforgeryPolicy));
                return;
            }

            if (ShouldValidate(context))
            {
                try
                {
                    await _antiforgery.ValidateRequestAsync(context.HttpContext);
                }
                catch (AntiforgeryValidationException ex)
                {
                    _logger.LogError(ex, ex.Message, "AntiforgeryTokenInvalid");
                    // Setting Result ends the pipeline here and sends the redirect instead of the
                    // action's response.
                    context.Result = new RedirectResult(_redirectUrl);
                }
            }
        }

        /// <summary>
        /// Allows derived types to provide additional logic to decide whether
        /// validation should be skipped on an request.
        /// </summary>
        /// <param name="context">The <see cref="AuthorizationFilterContext"/>.</param>
        /// <returns>
        /// <c>false</c> if validation should be skipped, <c>true</c> otherwise.
        /// </returns>
        protected virtual bool ShouldValidate(AuthorizationFilterContext context)
        {
            var method = context.HttpContext.Request.Method;
            // Safe methods are checked first, so a GET is never validated, even when
            // ForceAntiForgeryValidation is present.
            var safeMethod =
                string.Equals("GET", method, StringComparison.OrdinalIgnoreCase) ||
                string.Equals("HEAD", method, StringComparison.OrdinalIgnoreCase) ||
                string.Equals("TRACE", method, StringComparison.OrdinalIgnoreCase) ||
                string.Equals("OPTIONS", method, StringComparison.OrdinalIgnoreCase);
            if (safeMethod)
            {
                return false;
            }

            // The marker counts whether it is on the action method or on its controller.
            if (context.ActionDescriptor.GetCustomAttributes<ForceAntiForgeryValidationAttribute>().Any())
            {
                return true;
            }

            // A request carrying the authentication cookie is always validated.
            if (context
                .HttpContext
                .Request
                .Cookies
                .ContainsKey(_antiforgeryConfiguration.DefaultAuthenticationCookieName))
            {
                return true;
            }

            // With neither cookie, for example a POST with no cookies at all, validation is
            // skipped.
            if (!context.HttpContext.Request.Cookies.ContainsKey(_antiforgeryOptions.Cookie.Name))
            {
                return false;
            }
            
            return true;
        }
    }
}
