/*
 * Gets a JWT token string for the current session's user from the SiSense manager and returns it
 * to the caller. Each failure is logged first and then rethrown as a BadRequestException.
 * AnalyticsException error codes each map to their own resource error code and key, and any other
 * error code or exception type becomes the unknown error.
 */
namespace UiPath.Orchestrator.Analytics.Controllers
{
    using System;
    using System.Threading.Tasks;

    using Abp.Domain.Uow;

    using Castle.Core.Logging;
    using UiPath.Orchestrator.Analytics.Core.Enums;
    using UiPath.Orchestrator.Analytics.Core.Exceptions;
    using UiPath.Orchestrator.Analytics.Core.Interfaces;
    using UiPath.Orchestrator.Core.Exceptions;
    using UiPath.Orchestrator.Web.Common.Attributes;
    using UiPath.Orchestrator.Web.Common.Controllers;
    using Abp.Application.Features;

    using Microsoft.AspNetCore.Mvc;

    using Swashbuckle.AspNetCore.Annotations;

    /// <summary>
    /// The route resolves to analytics/ApiAuthentication/GetJwtToken, and the action is only
    /// reachable when the Insights.Enabled feature is on.
    /// </summary>
    [ApiController]
    [Route("analytics/[controller]/[action]")]
    [InternalApi]
    [UnitOfWork(IsDisabled = true)]
    [ValidateModel]
    [RequiresFeature("Insights.Enabled")]
    public class ApiAuthenticationController : UiApiController
    {
        private readonly ISiSenseManager _sisenseManager;

        public ILogger Logger { get; set; } = NullLogger.Instance;

        public ApiAuthenticationController(ISiSenseManager sisenseManager)
        {
            _sisenseManager = sisenseManager;
        }

        [HttpGet]
        [SwaggerResponse(200, null, typeof(string))]
        public async Task<string> GetJwtToken()
        {
            string url;
            try
            {
                // The session's user id is passed on as is, with no null check here.
                url = await _sisenseManager.GetJwtTokenAsync(AbpSession.UserId);
            }
            catch (AnalyticsException ae)
            {
                Logger.Error($"Error during AnalyticsLogin, code {ae.ErrorCode}. ", ae);

                // UserWithoutInsightPermissions has its own resource error code but reuses the
                // AnalyticsNotAuthorized key, so callers that read only the key see the same value
                // as for UserNotInDb.
                switch (ae.ErrorCode)
                {
                    case ErrorCode.UserNotInDb:
                        throw new BadRequestException(Resources.Enums.ErrorCode.AnalyticsNotAuthorized, "AnalyticsNotAuthorized");
                    case ErrorCode.TenantNotProvisioned:
                        throw new BadRequestException(Resources.Enums.ErrorCode.AnalyticsTenantNotProvisioned, "AnalyticsTenantNotProvisioned");
                    case ErrorCode.HostUserLogin:
                        throw new BadRequestException(Resources.Enums.ErrorCode.AnalyticsUserIsHostUser, "AnalyticsUserIsHostUser");
                    case ErrorCode.UserWithoutEmail:
                        throw new BadRequestException(Resources.Enums.ErrorCode.AnalyticsUserHasNoEmail, "AnalyticsUserHasNoEmail");
                    case ErrorCode.UserWithoutInsightPermissions:
                        throw new BadRequestException(Resources.Enums.ErrorCode.AnalyticsUserWithoutInsightsPermissions, "AnalyticsNotAuthorized");
                    case ErrorCode.AdminEmailProhibited:
                        throw new BadRequestException(Resources.Enums.ErrorCode.AnalyticsAdminEmailProhibited, "AnalyticsAdminEmailProhibited");
                    default:
                        throw new BadRequestException(Resources.Enums.ErrorCode.Unknown, "UnknownError");
                }
            }
            catch (Exception ex)
            {
                // Only other exception types reach this block, because an exception thrown inside
                // the AnalyticsException catch above is not caught by a sibling catch clause.
                Logger.Error("Error during AnalyticsLogin. ", ex);
                throw new BadRequestException(Resources.Enums.ErrorCode.Unknown, "UnknownError");
            }

            return url;
        }
    }
}
