/*
 * Authorization filter that runs permission, feature and service-to-service checks on controller
 * actions. It skips requests the authentication filter flagged as not needing authorization, then
 * runs the authorization helper followed by the S2S helper. Authorization errors give API callers
 * a JSON 401 or 403, depending on whether the user is authenticated, and give MVC controllers a
 * cookie challenge. Any other exception gives API callers a JSON 500 built from the exception and
 * MVC controllers a bare 500. Each caught exception is logged and published on the event bus
 * before the response is set.
 */
using System.Threading.Tasks;
using Abp;
using Abp.AspNetCore.Mvc.Extensions;
using Abp.Authorization;
using Abp.Dependency;
using Abp.Events.Bus;
using Abp.Events.Bus.Exceptions;
using Abp.Localization;
using Abp.Runtime.Session;
using Abp.Web.Models;
using Castle.Core.Logging;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Core.Authorization;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Web.Authentication;
using UiPath.Orchestrator.Web.Common.Attributes;
using UiPath.Orchestrator.Web.Common.Authorization;
using UiPath.Orchestrator.Web.Common.Controllers;
using UiPath.Orchestrator.Web.Common.Extensions;
using UiPath.Orchestrator.Web.Common.Helpers;
using UiPath.Orchestrator.Web.Helpers;

namespace UiPath.Orchestrator.Web.Authorization
{
    public class UiAuthorizationFilter : IAsyncAuthorizationFilter, ITransientDependency
    {
        private readonly IAuthorizationHelper _authorizationHelper;
        private readonly IErrorInfoBuilder _errorInfoBuilder;
        private readonly IEventBus _eventBus;
        private readonly IS2SAccessTokenApiAuthorizationHelper _s2sauthorizationHelper;
        private readonly ILocalizationManager _localizationManager;

        /// <summary>
        /// Starts as NullLogger, so logging calls work when the container injects no logger.
        /// </summary>
        public ILogger Logger { get; set; }

        public UiAuthorizationFilter(
            IAuthorizationHelper authorizationHelper,
            IErrorInfoBuilder errorInfoBuilder,
            IEventBus eventBus,
            IS2SAccessTokenApiAuthorizationHelper s2sauthorizationHelper,
            ILocalizationManager localizationManager)
        {
            _authorizationHelper = authorizationHelper;
            _errorInfoBuilder = errorInfoBuilder;
            _eventBus = eventBus;
            _s2sauthorizationHelper = s2sauthorizationHelper;
            _localizationManager = localizationManager;

            Logger = NullLogger.Instance;
        }


        public async Task OnAuthorizationAsync(AuthorizationFilterContext context)
        {
            if (!ShouldAuthorizeRequest(context))
            {
                return;
            }

            // Guards non-controller actions even when the authentication filter stored no flag.
            if (!context.ActionDescriptor.IsControllerAction())
            {
                return;
            }

            try
            {
                // Passes the action method and its declaring type; the S2S check runs only if this
                // call throws nothing.
                await _authorizationHelper.AuthorizeAsync(context.ActionDescriptor.GetMethodInfo(), context.ActionDescriptor.GetMethodInfo().DeclaringType);
                _s2sauthorizationHelper.Authorize(context);
            }
            catch (AbpAuthorizationException ex)
            {
                Logger.Warn(ex.ToString(), ex);
                // Publishing the exception lets event handlers see failures that this filter turns
                // into responses instead of rethrowing.
                _eventBus.Trigger(this, new AbpHandledExceptionData(ex));

                if (!context.ActionDescriptor.IsFromController<BaseMvcController>())
                {
                    context.Result = new ObjectResult(new UiAjaxResponse(BuildApiAuthorizationErrorInfo(context), true))
                    {
                        // For example, a signed-in user lacking a permission gets 403 and an
                        // anonymous caller gets 401; BuildApiAuthorizationErrorInfo picks matching
                        // texts from the same test.
                        StatusCode = context.HttpContext.User.Identity.IsAuthenticated ? StatusCodes.Status403Forbidden : StatusCodes.Status401Unauthorized
                    };

                    return;
                }

                // MVC controllers get a challenge on the application cookie scheme instead of a
                // JSON body.
                context.Result = new ChallengeResult(IdentityConstants.ApplicationScheme);
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex.ToString(), ex);
                _eventBus.Trigger(this, new AbpHandledExceptionData(ex));

                if (!context.ActionDescriptor.IsFromController<BaseMvcController>())
                {
                    // Unlike the authorization branch, the error details here are built from the
                    // exception itself.
                    context.Result = new ObjectResult(
                        new UiAjaxResponse(_errorInfoBuilder.BuildForException(ex), false))
                        {
                            StatusCode = StatusCodes.Status500InternalServerError
                        };

                    return;
                }

                context.Result = new StatusCodeResult(StatusCodes.Status500InternalServerError);
            }
        }

        private ErrorInfo BuildApiAuthorizationErrorInfo(AuthorizationFilterContext filterContext)
        {
            if (filterContext.UserIsAuthenticated())
            {
                return new ErrorInfo(
                    _localizationManager.GetString("AbpWeb", "DefaultError403"),
                    _localizationManager.GetString("AbpWeb", "DefaultErrorDetail403"));
            }
            else
            {
                return new ErrorInfo(
                    _localizationManager.GetString("AbpWeb", "DefaultError401"),
                    _localizationManager.GetString("AbpWeb", "DefaultErrorDetail401"));
            }
        }

        private bool ShouldAuthorizeRequest(AuthorizationFilterContext context)
        {
            // Only a stored bool is honoured; a missing key or a non-bool value means authorize.
            // The authentication filter's stored false skips all checks here.
            if (context.HttpContext.Items.TryGetValue(UiAuthorizationHelper.ShouldAuthorizeRequestKey, out var shouldAuthorizeRequest)
                && shouldAuthorizeRequest is bool authorize)
            {
                return authorize;
            }

            return true;
        }
    }
}
