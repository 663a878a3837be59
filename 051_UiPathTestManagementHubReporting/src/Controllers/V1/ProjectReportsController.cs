/*
 * Serves a project's aggregated test-result progress over a date range, in day or week buckets,
 * under the deprecated 1.0 API version. Both actions bind the project id from the route and
 * fromdate/todate from the query string. They then make the same reporter call and differ only in
 * the ReportDurationMode passed. The reporter's list goes back unchanged in a 200 response.
 */
using Asp.Versioning;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

using UiPath.TestManagementHub.Reporting.Abstractions.DTOs;
using UiPath.TestManagementHub.Reporting.Domain;
using UiPath.TestManagementHub.Reporting.Services;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;

namespace UiPath.TestManagementHub.Reporting.Controllers.V1;

/// <summary>
/// Base route resolves to api/ProjectReports, giving for example GET
/// api/ProjectReports/{id}/dailyprogress?fromdate=...&amp;todate=....
/// </summary>
[ApiVersion("1.0", Deprecated = true)]
[Route("api/[controller]")]
[ServiceFilter(typeof(ApiSunsetFilterAttribute))]
[UiAuthorize(nameof(UiPath.TestManagementHub.Common.Authorization.AuthorizationPermissions.IsUser))]
[OAuthAuthorize("Forbidden")]
[ApiController]
[Produces("application/json")]
[ProducesResponseType(StatusCodes.Status200OK)]
[ProducesResponseType(StatusCodes.Status400BadRequest)]
[ProducesResponseType(StatusCodes.Status401Unauthorized)]
[ProducesResponseType(StatusCodes.Status404NotFound)]
[ProducesResponseType(StatusCodes.Status500InternalServerError)]
public class ProjectReportsController : AuthorizableControllerBase<ProjectReportsController>
{

    #region Private Members

    private readonly IResultReporter _resultReporter;

    #endregion Private Members

    #region Constructor & Destructor

    public ProjectReportsController(ILogger<ProjectReportsController> logger, IResultReporter resultRepoerter) : base(logger)
    {
        // A missing reporter registration surfaces as ArgumentNullException when the controller is
        // constructed.
        _resultReporter = resultRepoerter ?? throw new ArgumentNullException(nameof(resultRepoerter));
    }

    #endregion Constructor & Destructor

    #region Public Methods

    [HttpGet("{id}/dailyprogress")]
    public async Task<ActionResult<IList<AggregatedTestResultsDto>>> GetDailyProgressAsync([FromRoute(Name = "id")] Guid projectId, [FromQuery(Name = "fromdate")] DateTime fromDate, [FromQuery(Name = "todate")] DateTime toDate)
    {
        // Query values that cannot be parsed as dates fail model binding, and [ApiController]
        // returns 400 before this call. Otherwise the dates reach the reporter as bound, and this
        // controller does not check their order.
        var result = await _resultReporter.GetAggregatedResultsAsync(projectId, fromDate, toDate, ReportDurationMode.DAY);
        return Ok(result);
    }

    [HttpGet("{id}/weeklyprogress")]
    public async Task<ActionResult<IList<AggregatedTestResultsDto>>> GetWeeklyProgressAsync([FromRoute(Name = "id")] Guid projectId, [FromQuery(Name = "fromdate")] DateTime fromDate, [FromQuery(Name = "todate")] DateTime toDate)
    {
        // This is the same call as the daily endpoint; only WEEK changes how the reporter groups
        // the results.
        var result = await _resultReporter.GetAggregatedResultsAsync(projectId, fromDate, toDate, ReportDurationMode.WEEK);
        return Ok(result);
    }

    #endregion Public Methods
}
