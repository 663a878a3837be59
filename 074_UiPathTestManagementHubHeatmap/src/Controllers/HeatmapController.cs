/*
 * Exposes two HTTP endpoints for a project's SAP heatmap under a versioned, project-scoped route.
 * Both throw a not-found error while the SAP connector feature flag is off. Upload takes a form
 * file, checks its extension against an allow list, and passes its open stream to
 * IHeatmapService.CreateOrUpdateAsync inside a CreateHeatmap command marked as CSV with a weekly
 * range. Get builds a request DTO from the route and query values and returns what
 * IHeatmapService.GetAsync produces.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Heatmap.Abstractions.Commands;
using UiPath.TestManagementHub.Heatmap.Abstractions.DTOs;
using UiPath.TestManagementHub.Heatmap.Abstractions.Enums;
using UiPath.TestManagementHub.Heatmap.Abstractions.RequestModels;
using UiPath.TestManagementHub.Heatmap.Abstractions.ResponseModels;
using UiPath.TestManagementHub.Heatmap.Constants;
using UiPath.TestManagementHub.Heatmap.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;

namespace UiPath.TestManagementHub.Heatmap.Controllers;

[ApiController]
[UiAuthorize(new[] { "IsLicensedUser" })]
[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/{projectId}/heatmap")]
public class HeatmapController : AuthorizableControllerBase<HeatmapController>
{
    // The check uses Contains on this array, so it is exact and case-sensitive: "data.csv" passes,
    // while "data.CSV" and a name with no extension (GetExtension returns "") are rejected.
    private static readonly string[] AllowedUploadFileTypesDefaultValue = new[] { ".csv" };

    private readonly IHeatmapService _heatmapService;
    private readonly IFeatureFlagService _featureFlagService;
    private readonly IOperationContextAccessor _operationContextAccessor;

    public HeatmapController(
        ILogger<HeatmapController> logger,
        IFeatureFlagService featureFlagService,
        IOperationContextAccessor operationContextAccessor,
        IHeatmapService heatmapService) : base(logger)
    {
        // A missing dependency fails when the controller is constructed, not later inside a
        // request.
        _heatmapService = heatmapService ?? throw new ArgumentNullException(nameof(heatmapService));
        _featureFlagService = featureFlagService ?? throw new ArgumentNullException(nameof(featureFlagService));
        _operationContextAccessor = operationContextAccessor ?? throw new ArgumentNullException(nameof(operationContextAccessor));
    }

    [HttpPost]
    [Route("/api/v{version:apiVersion}/{projectId}/heatmap/upload")]
    [ProducesResponseType(200)]
    [ProducesResponseType(500)]
    [ProducesResponseType(401)]
    public async Task<ActionResult<HeatmapDto>> Upload([FromRoute(Name = "projectId")] Guid projectId, [FromForm] UploadAttachmentRequest msg)
    {
        // This runs before the file is inspected, so a disabled feature returns not-found whatever
        // was uploaded.
        if (!_featureFlagService.IsEnabled(Feature.SAPConnector))
        {
            throw new CustomNotFoundException(ErrorCodes.Feature_Not_Enabled_Sap_Heatmap,
                new KeyValuePair<string, object>(nameof(projectId), projectId));
        }

        var isValidFile = AllowedUploadFileTypesDefaultValue.Contains(Path.GetExtension(msg.File.FileName));
        if (!isValidFile)
        {
            throw new UnsupportedFileTypeException(Path.GetExtension(msg.File.FileName));
        }

        // The stream is disposed when Upload returns. The service has to finish reading it within
        // the awaited call below.
        using var fileStream = msg.File.OpenReadStream();
        var sapHeatmap = new CreateHeatmap
        {
            ProjectId = projectId,
            DataSource = DataSourceType.CSV,
            RangeType = DateRangeType.WEEK,
            Stream = fileStream
        }.UseCommandContext(_operationContextAccessor);
        // Nothing is parsed here. Reading and storing the CSV content happens inside the service.
        var heatmapDto = await _heatmapService.CreateOrUpdateAsync(sapHeatmap);
        return Ok(heatmapDto);
    }

    [HttpGet]
    [Route("/api/v{version:apiVersion}/{projectId}/heatmap")]
    [ProducesResponseType(200)]
    [ProducesResponseType(500)]
    [ProducesResponseType(401)]
    public async Task<ActionResult<HeatmapResponseDto<PlotlyDto>>> Get([FromRoute(Name = "projectId")] Guid projectId, 
        [FromQuery(Name = "rangeType")]  DateRangeType rangeType, [FromQuery(Name = "topTransactions")]  TopTransactionType topTransactions)
    {
        if (!_featureFlagService.IsEnabled(Feature.SAPConnector))
        {
            throw new CustomNotFoundException(ErrorCodes.Feature_Not_Enabled_Sap_Heatmap,
                new KeyValuePair<string, object>(nameof(projectId), projectId));
        }

        // rangeType and topTransactions pass from model binding to the service with no further
        // checks in this action.
        var heatmapRequestDto = new HeatmapRequestDto{ RangeType = rangeType, ProjectId = projectId, TopTransactions = topTransactions };
        var heatmapResponseDto = await _heatmapService.GetAsync(heatmapRequestDto);
        return Ok(heatmapResponseDto);
    }
}
