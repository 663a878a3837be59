/*
 * Implements the SAP connector's HTTP actions: storing and reading a connection's configuration,
 * uploading CSV data that also feeds a heatmap, managing project heatmap settings, and querying or
 * analyzing SAP transports. Each action turns route, query, form or body input into a command or
 * request object, stamps it with the current operation context where needed, and hands the work to
 * the SAP configuration service. Configuration results pass through the masking service before
 * they are returned. CSV uploads first store the configuration and then stream the uploaded file
 * to the heatmap service. The transport actions are gated by a feature flag and reject bad input
 * before any service call.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using FluentValidation;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Heatmap.Abstractions.RequestModels;
using UiPath.TestManagementHub.Heatmap.Abstractions.ResponseModels;
using UiPath.TestManagementHub.Heatmap.Services;
using UiPath.TestManagementHub.Sap.Connector.Helper;
using UiPath.TestManagementHub.Sap.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Sap.Connector.Services;
using UiPath.TestManagementHub.Sap.Connector.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Security;

namespace UiPath.TestManagementHub.Sap.Connector.Controllers
{
    [OAuthAuthorize(new[] { "Forbidden" })]
    [ApiController]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    public abstract class SapConnectorControllerBase : ConnectorControllerBase<SapConnectorControllerBase>
    {
        private readonly ISapConfigurationService _sapConfigurationService;
        private readonly IOperationContextAccessor _operationContextAccessor;
        private readonly IMaskingService _maskingService;
        // These two are stored without a null check. Only the CSV upload actions use the heatmap
        // service, and only the transport actions use the feature flag service.
        private readonly IHeatmapService _heatmapService;
        private readonly IFeatureFlagService _featureFlagService;

        protected SapConnectorControllerBase(
            ILogger<SapConnectorControllerBase> logger,
            ISapConfigurationService sapConfigurationService,
            IOperationContextAccessor operationContextAccessor,
            IHeatmapService heatmapService,
            IFeatureFlagService featureFlagService,
            IMaskingService maskingService)
            : base(logger)
        {
            // The three services that the configuration actions rely on are required, so a null
            // argument makes construction throw at once rather than failing later inside an
            // action.
            _sapConfigurationService = sapConfigurationService ?? throw new ArgumentNullException(nameof(sapConfigurationService));
            _operationContextAccessor = operationContextAccessor ?? throw new ArgumentNullException(nameof(operationContextAccessor));
            _maskingService = maskingService ?? throw new ArgumentNullException(nameof(maskingService));
            _heatmapService = heatmapService;
            _featureFlagService = featureFlagService;
        }

        // Create and update share one path. A create for an id that already has a configuration
        // therefore goes through CreateOrUpdateConfigurationAsync exactly like an update.
        public override Task<ActionResult<System.Collections.Generic.IEnumerable<Connectors.ConnectorContract.DTOs.FormFieldDto>>> CreateConfiguration([FromRoute(Name = "id")] Guid id, [FromBody] JObject configuration)
            => UpdateConfiguration(id, configuration);

        // Deletion does no work here and answers 204 No Content for any id.
        public override Task<ActionResult> DeleteConfiguration([FromRoute(Name = "id")] Guid id)
        {
            return Task.FromResult((ActionResult)NoContent());
        }

        public override async Task<ActionResult<System.Collections.Generic.IEnumerable<Connectors.ConnectorContract.DTOs.FormFieldDto>>> GetConfiguration([FromRoute(Name = "id")] Guid id)
        {
            // The stored form fields are passed through the masking service before being returned,
            // matching what the update actions send back.
            var formFields = await _sapConfigurationService.GetConfigurationAsync(id);
            var maskedFormFields = _maskingService.Mask(formFields);
            return Ok(maskedFormFields);
        }

        public override async Task<ActionResult<System.Collections.Generic.IEnumerable<Connectors.ConnectorContract.DTOs.FormFieldDto>>> UpdateConfiguration([FromRoute(Name = "id")] Guid id, [FromBody] JObject configuration)
        {
            // The raw JSON body is bound to a SapConfiguration and given the current operation
            // context. The route id then overwrites any ConnectionId sent in the body, so the URL
            // alone decides which connection is written.
            var sapConfigurationCommand = configuration
                .ToObject<SapConfiguration>()
                .UseCommandContext(_operationContextAccessor);
            sapConfigurationCommand.ConnectionId = id;

            // Validation runs before the write. If it fails, CustomValidationException propagates
            // and the service is never called.
            ValidateInput(sapConfigurationCommand);

            var formFields = await _sapConfigurationService.CreateOrUpdateConfigurationAsync(id, sapConfigurationCommand);

            var maskedFormFields = _maskingService.Mask(formFields);

            return Ok(maskedFormFields);
        }

        /// <summary>
        /// Uploads the sap csv data.
        /// </summary>
        [HttpPost("{id}/configuration/sap")]
        [ProducesResponseType(StatusCodes.Status201Created)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        public async Task<ActionResult<System.Collections.Generic.IEnumerable<Connectors.ConnectorContract.DTOs.FormFieldDto>>> CreateConfigurationUploadCsv(
        [FromRoute(Name = "id")] Guid id,
        [FromRoute(Name = "projectId")] Guid projectId,
        [FromForm] Payloads.DTOs.SapCsvUploadRequest sapCsvUploadRequest)
        {
            // The CSV is uploaded first because the configuration command below needs the
            // attachment id it returns.
            var connectionId = id;
            var attachment = await _sapConfigurationService.UploadSapCsvData(connectionId, sapCsvUploadRequest);
            // The configuration is built entirely from the upload: the data source is fixed to
            // uploadFromCSV and the file name is taken from the uploaded file. No ValidateInput
            // step runs on this path.
            var sapConfigurationCommand = new SapConfiguration
            {
                ConnectionId = connectionId,
                DataSource = "uploadFromCSV",
                AttachmentId = attachment.Id,
                FileName = sapCsvUploadRequest.File.FileName
            }.UseCommandContext(_operationContextAccessor);

            var formFields = await _sapConfigurationService.CreateOrUpdateConfigurationAsync(connectionId, sapConfigurationCommand);
            // The heatmap step runs only after the configuration has been saved. If the heatmap
            // call throws, the configuration change is already stored.
            if (sapCsvUploadRequest.File != null)
            {
                using Stream fileStream = sapCsvUploadRequest.File.OpenReadStream();
                // The same uploaded file becomes the heatmap's CSV source for this project and
                // connection.
                var sapHeatmap = new Heatmap.Abstractions.Commands.CreateHeatmap
                {
                    ProjectId = projectId,
                    ConnectionId = connectionId,
                    DataSource = Heatmap.Abstractions.Enums.DataSourceType.CSV,
                    Stream = fileStream,
                }.UseCommandContext(_operationContextAccessor);

                await _heatmapService.CreateOrUpdateAsync(sapHeatmap);
            }

            var maskedFormFields = _maskingService.Mask(formFields);

            return Ok(maskedFormFields);
        }

        /// <summary>
        /// Updates the csv data.
        /// </summary>
        [HttpPut("{id}/configuration/sap")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        public async Task<ActionResult<System.Collections.Generic.IEnumerable<Connectors.ConnectorContract.DTOs.FormFieldDto>>> UpdateConfigurationUploadCsv(
           [FromRoute(Name = "id")] Guid id,
           [FromRoute(Name = "projectId")] Guid projectId,
           [FromForm] Payloads.DTOs.SapCsvUploadRequest sapCsvUploadRequest)
        {
            var connectionId = id;

            // Unlike the create action, the upload and the configuration change are done together
            // by one service call, which returns the resulting form fields.
            var formFields = await _sapConfigurationService.UpdateConfigurationUploadCsv(connectionId, sapCsvUploadRequest);

            // The heatmap refresh mirrors the create action: it runs only when a file was sent,
            // and only after the configuration update succeeded.
            if (sapCsvUploadRequest.File != null)
            {
                using Stream fileStream = sapCsvUploadRequest.File.OpenReadStream();
                var sapHeatmap = new Heatmap.Abstractions.Commands.CreateHeatmap
                {
                    ProjectId = projectId,
                    ConnectionId = connectionId,
                    DataSource = Heatmap.Abstractions.Enums.DataSourceType.CSV,
                    Stream = fileStream,
                }.UseCommandContext(_operationContextAccessor);

                await _heatmapService.CreateOrUpdateAsync(sapHeatmap);
            }

            var maskedFormFields = _maskingService.Mask(formFields);

            return Ok(maskedFormFields);
        }

        /// <summary>
        /// Updates Sap Heatmap Settings
        /// </summary>
        [HttpPut("heatmap/settings")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status403Forbidden)]
        [HasPermissionOnProject(permission: "ProjectSettings.CRUD")]
        public async Task<ActionResult<System.Collections.Generic.IEnumerable<Heatmap.Abstractions.DTOs.HeatmapDto>>> UpdateSapHeatmapSettings([FromRoute(Name = "projectId")] Guid projectId, [FromBody] Payloads.DTOs.SapHeatmapSettingsRequest sapHeatmapSettingsRequest)
        {
            // The settings apply to the whole project, so only the project id from the route and
            // the body are needed. No connection id is involved.
            var response = await _sapConfigurationService.UpdateSapConfigurationHeatmapSettingsByProjectIdAsync(projectId, sapHeatmapSettingsRequest);
            return Ok(response);
        }

        /// <summary>
        /// Gets Sap Heatmap Settings
        /// </summary>
        [HttpGet("heatmap/settings")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status403Forbidden)]
        [HasPermissionOnProject(permission: "Project.Read")]
        public async Task<ActionResult<Payloads.DTOs.SapHeatmapSettingsResponse>> GetSapHeatmapSettings([FromRoute(Name = "projectId")] Guid projectId)
        {
            // A project without a SAP connection is reported as not found.
            var response = await _sapConfigurationService.GetSapHeatmapSettings(projectId, throwErrorIfNotFound: true);
            return Ok(response);
        }
        /// <summary>
        /// Gets details from Sap systems
        /// </summary>
        [HttpGet("heatmap/transportdetails")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status403Forbidden)]
        [HasPermissionOnProject(permission: "ProjectSettings.CRUD")]
        public async Task<ActionResult<System.Collections.Generic.IEnumerable<SapTransportDetailsResponseDto>>> GetTransportAnalysis(
           [FromRoute(Name = "projectId")] Guid projectId,
           [BindRequired] DateTime fromDate,
           [BindRequired] DateTime toDate)
        {
            // The feature flag is checked before anything else, so with the flag off a request
            // fails with the feature-not-enabled error even when its dates are invalid.
            if (!_featureFlagService.IsEnabled(Feature.SAPChangeImpactMining))
            {
                throw new CustomInvalidOperationException(ApplicationErrorCode.OperationForbidden_FeatureFlagNotActive, ErrorCodes.Feature_Not_Enabled_Sap_Change_Impact_Mining, new System.Collections.Generic.KeyValuePair<string, object>("projectId", projectId));
            }
            // Both dates are compared with the current UTC time. A range ending after now, or one
            // whose start is later than its end, is rejected. Equal from and to dates pass.
            var todayDate = DateTime.UtcNow;
            if (fromDate > todayDate || toDate > todayDate || fromDate > toDate)
            {
                throw new CustomValidationException(
                    new[] { new FluentValidation.Results.ValidationFailure("Name", ErrorCodes.InvalidDateRangeSelected) });
            }
            // The validated dates and the route project id are the only inputs sent to the
            // service.
            SapTransportDetailsQueryRequestDto sapAnalyzeTransportRequestDto = new()
            {
                FromDate = fromDate,
                ProjectId = projectId,
                ToDate = toDate
            };
            var heatmapResponseDto = await _sapConfigurationService.GetTransportDetailsAsync(sapAnalyzeTransportRequestDto);

            return Ok(heatmapResponseDto);
        }

        /// <summary>
        /// Analyzes sap transports.
        /// </summary>
        /// <returns> Anomaly Analysis Result</returns>
        [HttpPost("heatmap/analysetransports")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status403Forbidden)]
        [HasPermissionOnProject(permission: "ProjectSettings.CRUD")]
        public async Task<ActionResult<System.Collections.Generic.IEnumerable<SapAnalyseTransportResponseDto>>> AnalyseTransports([FromRoute(Name = "projectId")] Guid projectId, [Microsoft.AspNetCore.Mvc.FromBody] SapAnalyseTransportRequestDto sapAnalyseTransportRequestDto)
        {
            // Same feature flag gate as the transport details action, applied before the body is
            // inspected.
            if (!_featureFlagService.IsEnabled(Feature.SAPChangeImpactMining))
            {
                throw new CustomInvalidOperationException(ApplicationErrorCode.OperationForbidden_FeatureFlagNotActive, ErrorCodes.Feature_Not_Enabled_Sap_Change_Impact_Mining, new System.Collections.Generic.KeyValuePair<string, object>("projectId", projectId));
            }
            // A missing body, a null transport list and an empty list are all rejected with the
            // same Transports validation failure.
            if (sapAnalyseTransportRequestDto == null || sapAnalyseTransportRequestDto.Transports == null || sapAnalyseTransportRequestDto.Transports.Count == 0)
            {
                throw new CustomValidationException(
                    new[] { new FluentValidation.Results.ValidationFailure("Transports", ErrorCodes.Validation_Parameter_NullOrEmpty) });
            }
            // Only the transport list is forwarded. The project id comes from the route, not the
            // body.
            var response = await _sapConfigurationService.AnalyseTransportsAsync(projectId, sapAnalyseTransportRequestDto.Transports);
            return Ok(response);
        }

        // Validates with the polling interval temporarily converted to seconds, then restores the
        // value the caller sent, so the stored command keeps the original number paired with its
        // TimeUnit. For example, an interval of 5 is replaced by its seconds value from
        // TimePeriodHelper for the check, then set back to 5. If validation fails, the throw
        // happens before the restore, so the object still holds the converted value.
        private static void ValidateInput(SapConfiguration sapConfiguration)
        {
            var originalPollingInterval = sapConfiguration.PollingInterval;
            sapConfiguration.PollingInterval = (int)TimePeriodHelper.GetIntervalInSeconds(
                sapConfiguration.PollingInterval,
                sapConfiguration.TimeUnit);
            // A new validator is created on each call, so no validator state is shared between
            // requests.
            var validator = new SapConfigurationValidator();
            var validationResult = validator.Validate(sapConfiguration);

            if (!validationResult.IsValid)
            {
                throw new CustomValidationException(validationResult.Errors);
            }
            sapConfiguration.PollingInterval = originalPollingInterval;
        }
    }
}
