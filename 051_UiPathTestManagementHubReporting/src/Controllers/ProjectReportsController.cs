/*
 * Serves two read-only progress reports for a project, under a route built from API version 2.0,
 * the projectId and the controller name. Callers must pass the user and project-read checks in the
 * attributes. Each action forwards the project and date range to IResultReporter and returns its
 * results with status 200. The two actions differ only in the ReportDurationMode they pass: days
 * for dailyprogress and weeks for weeklyprogress. Any grouping or filtering by date happens inside
 * the reporter.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Asp.Versioning;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Reporting.Services;
using UiPath.TestManagementHub.Reporting.Abstractions.DTOs;
using UiPath.TestManagementHub.Reporting.Domain;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.WebApiCommon.Security;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.Reporting.Controllers
{
    [ApiVersion("2.0")]
    [Route("api/v{version:apiVersion}/{projectId}/[controller]")]
    [UiAuthorize("IsUser")]
    [OAuthAuthorize("Forbidden")]
    [ApiController]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [ProducesResponseType(StatusCodes.Status500InternalServerError)]
    [HasPermissionOnProject("Project.Read")]
    [EndpointSeverity(Severity.Documentation, acceptLockMode: true)]
    public class ProjectReportsController : AuthorizableControllerBase<ProjectReportsController>
    {
        private readonly IResultReporter _resultReporter;

        public ProjectReportsController(
            ILogger<ProjectReportsController> logger,
            IResultReporter resultRepoerter
        ) : base(logger)
        {
            // A missing reporter fails when the controller is built, not later on the first
            // request.
            _resultReporter = resultRepoerter ?? throw new ArgumentNullException(nameof(resultRepoerter));
        }

        /// <summary>
        /// For example, GET .../dailyprogress?fromDate=...&amp;toDate=... lands here, with both
        /// dates bound from the query string.
        /// </summary>
        [HttpGet("dailyprogress")]
        public async Task<ActionResult<IList<AggregatedTestResultsDto>>> GetDailyProgressAsync(
            [FromRoute] Guid projectId,
            [FromQuery] DateTime fromDate,
            [FromQuery] DateTime toDate)
        {
            // toDate is passed into the reporter's toDateInclusive parameter.
            var results = await _resultReporter.GetAggregatedResultsAsync(projectId, fromDate, toDate, ReportDurationMode.DAY);
            return Ok(results);
        }

        [HttpGet("weeklyprogress")]
        public async Task<ActionResult<IList<AggregatedTestResultsDto>>> GetWeeklyProgressAsync(
            [FromRoute] Guid projectId,
            [FromQuery] DateTime fromDate,
            [FromQuery] DateTime toDate)
        {
            // Same call as the daily action, but with WEEK as the bucket size.
            var results = await _resultReporter.GetAggregatedResultsAsync(projectId, fromDate, toDate, ReportDurationMode.WEEK);
            return Ok(results);
        }
    }
}
