/*
 * Reports the session tenant's custom table count and its threshold, both read from the custom
 * table service. It adds an alert message when the count reaches the threshold or comes within a
 * fixed ratio of it. The endpoint requires the Analytics.Edit permission and the Insights.Enabled
 * feature.
 */
namespace UiPath.Orchestrator.Analytics.Web.Controllers
{
    using System.Threading.Tasks;

    using Abp.Domain.Uow;
    using UiPath.Orchestrator.Analytics.Core.Interfaces;
    using UiPath.Orchestrator.Analytics.Core.Model;
    using UiPath.Orchestrator.Resources.Server;
    using UiPath.Orchestrator.Web.Common.Attributes;
    using UiPath.Orchestrator.Web.Common.Authorization;
    using UiPath.Orchestrator.Web.Common.Controllers;
    using Abp.Application.Features;
    using Abp.Runtime.Session;

    using Microsoft.AspNetCore.Mvc;

    using Swashbuckle.AspNetCore.Annotations;

    [ApiController]
    [Route("analytics/[controller]/[action]")]
    [InternalApi]
    [UnitOfWork(IsDisabled = true)]
    [ValidateModel]
    [RequiresFeature("Insights.Enabled")]
    public class SisenseCustomTableThresholdController : UiApiController
    {
        /// <summary>
        /// The fraction of the threshold at which the count counts as near the limit.
        /// </summary>
        private const double RATIO = 0.9;

        private readonly ISisenseCustomTableService _customTableService;

        public SisenseCustomTableThresholdController(ISisenseCustomTableService customTableService)
        {
            _customTableService = customTableService;
        }

        [HttpGet]
        [UiPathApiAuthorize("Analytics.Edit")]
        [SwaggerResponse(200)]
        public async Task<SisenseCustomTableCountInfo> GetTableCountInfo()
        {
            var tenantId = AbpSession.GetTenantId();
            var tableCount = await _customTableService.GetCustomTableCountAsync(tenantId);
            var threshold = await _customTableService.GetCustomTableThresholdAsync(tenantId);
            // Stays empty when the count is below the near-threshold level.
            var message = string.Empty;

            // The over-threshold check comes first, so a count at or above the threshold never
            // gets the near message. With a threshold of 100, a count of 100 is over, 90 is near
            // because 90 >= 90.0, and 89 gets no message.
            if (tableCount >= threshold)
            {
                message = Resource.AlertMessages_InsightsSisenseCustomTableCount_OverThreshold;
            }
            else if (tableCount >= (threshold * RATIO))
            {
                message = Resource.AlertMessages_InsightsSisenseCustomTableCount_NearThreshold;
            }

            return new SisenseCustomTableCountInfo { TableCount = tableCount, Threshold = threshold, Message = message };
        }
    }
}
