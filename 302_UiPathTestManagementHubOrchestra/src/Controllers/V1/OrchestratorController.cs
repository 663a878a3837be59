/*
 * Exposes two deprecated version 1 HTTP endpoints under api/Orchestrator that hand work to the
 * orchestrator facade held by the base class. An admin-only POST runs a poll of test set
 * executions, and a GET for licensed users returns the assertion ids that have screenshots for a
 * test case within a test execution.
 */
using System.Threading.Tasks;

using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Attributes;

using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Asp.Versioning;
using Microsoft.AspNetCore.Authorization;
using System;
using UiPath.TestManagementHub.Orchestrator.Services;
using UiPath.TestManagementHub.WebApiCommon;
using System.Net;
using System.Collections.Generic;
using UiPath.TestManagementHub.Orchestrator.Api;
using UiPath.TestManagementHub.Common.FeatureFlags;

namespace UiPath.TestManagementHub.Orchestrator.Controllers.V1
{
    /// <summary>
    /// ServiceFilter resolves the sunset filter from the dependency container, so that filter must
    /// be registered there.
    /// </summary>
    [ApiVersion("1.0", Deprecated = true)]
    [Route("api/[controller]")]
    [ServiceFilter(typeof(ApiSunsetFilterAttribute))]
    public class OrchestratorController : OrchestratorControllerBase
    {
        /// <summary>
        /// The base stores these dependencies, including the _orchestratorFacade used below.
        /// </summary>
        public OrchestratorController(ILogger<OrchestratorController> logger, IOrchestratorFacade orchestratorFacade, IFeatureFlagService featureFlagService, IOperationContextAccessor operationContextAccessor) : base(logger, orchestratorFacade, featureFlagService, operationContextAccessor)
        {
        }

        [HttpPost("synchronize")]
        [Produces("application/json")]
        [ProducesResponseType((int)HttpStatusCode.OK)]
        [ProducesResponseType((int)HttpStatusCode.Forbidden)]
        [UiAuthorize("IsAdmin")]
        public async Task<ActionResult> ImportTestExecutionResults()
        {
            // Awaiting here keeps the response from being sent until the poll finishes, and any
            // exception from it ends the request.
            await _orchestratorFacade.PollTestSetExecutionsLockedAsync();

            return Ok();
        }


        [HttpGet("testexecution/{id}/assertionids")]
        [Produces("application/json")]
        [ProducesResponseType((int)HttpStatusCode.OK)]
        [ProducesResponseType((int)HttpStatusCode.NotFound)]
        [UiAuthorize("IsLicensedUser")]
        [Obsolete("Not used anymore from TestManager UI.")]
        public async Task<ActionResult<IEnumerable<long>>> GetAssertionsIdsWithScreenshots([FromRoute(Name = "id")] Guid testExecutionId, [FromQuery(Name = "testcaseid")] Guid testCaseId, [FromQuery(Name = "variationid")] string variationId)
        {
            // The null-conditional Trim lets a missing variationid pass through as null, while "
            // v2 " becomes "v2". The route id is passed second, after testCaseId.
            var assertionIds = await _orchestratorFacade.GetAssertionIdsWithScreenshotByTestCaseLogAsync(testCaseId, testExecutionId, variationId?.Trim());
            return Ok(assertionIds);
        }

    }
}
