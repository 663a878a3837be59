/*
 * Stores SAP connection settings for a connector and turns them into form fields, heatmap requests
 * and attachment uploads. Every write goes through CreateOrUpdateSapConnectionEntityAsync. Inside
 * a transactional unit of work it loads the existing connection by id, protects a newly supplied
 * password, maps the incoming configuration, saves, sends a capabilities message on the service
 * bus, then completes the unit of work. For the "connectSapInstance" data source, callers then
 * send the connection to the heatmap service as an RFC request, with the password unprotected and
 * five ratio weights. For "uploadFromCSV", the file is stored as an attachment and its id is kept
 * on the entity. Reads look the connection up by its own id or by project id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using UiPath.Scheduler.Core.Transactions;
using UiPath.Scheduler.EntityFrameworkCore.Transactions;
using UiPath.TestManagementHub.Attachment.Abstractions;
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Heatmap.Abstractions.Commands;
using UiPath.TestManagementHub.Heatmap.Abstractions.DTOs;
using UiPath.TestManagementHub.Heatmap.Abstractions.Enums;
using UiPath.TestManagementHub.Heatmap.Abstractions.RequestModels;
using UiPath.TestManagementHub.Heatmap.Abstractions.ResponseModels;
using UiPath.TestManagementHub.Heatmap.Services;
using UiPath.TestManagementHub.Sap.Connector.Domain;
using UiPath.TestManagementHub.Sap.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Sap.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Sap.Connector.Persistence;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.Sap.Connector.Services.Impl;

[UnitOfWork(true, null)]
public class SapConfigurationService : ISapConfigurationService
{
    /// <summary>
    /// The provider supplies the context for lookups and is also passed in when the transactional
    /// unit of work is created for writes.
    /// </summary>
    private readonly IDbContextProvider<SapConnectorDbContext> _dbContextProvider;
    private readonly IServiceUtilities<SapConfigurationService> _serviceUtilities;
    private readonly IDataProtectionService _dataProtectionService;
    /// <summary>
    /// Reached through the proxy's Service property when a CSV upload is handed over as a stream.
    /// </summary>
    private readonly IServiceProxy<IAttachmentService> _attachmentService;
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly IHeatmapService _heatmapService;

    public SapConfigurationService(
        IDbContextProvider<SapConnectorDbContext> dbContextProvider,
        IServiceUtilities<SapConfigurationService> serviceUtilities,
        IDataProtectionService dataProtectionService,
        IServiceProxy<IAttachmentService> attachmentService,
        IHeatmapService heatmapService,
        IOperationContextAccessor operationContextAccessor)
    {
        _dbContextProvider = dbContextProvider;
        _serviceUtilities = serviceUtilities;
        _dataProtectionService = dataProtectionService;
        _attachmentService = attachmentService;
        _operationContextAccessor = operationContextAccessor;
        _heatmapService = heatmapService;
    }

    /// <summary>
    /// Saves the configuration first. Only for the live-instance data source does it then reset the
    /// five ratios to 40/10/10/10/30, which sum to 100, map the entity to a DTO and push an RFC
    /// heatmap request. It returns form fields built from the entity as saved and adjusted.
    /// </summary>
    public async Task<IEnumerable<FormFieldDto>> CreateOrUpdateConfigurationAsync(Guid id, SapConfiguration sapConfiguration)
    {
        SapConnectionEntity entity = await CreateOrUpdateSapConnectionEntityAsync(id, sapConfiguration);
        // An exact, case-sensitive match. Any other value, such as "uploadFromCSV" or null, skips
        // the RFC step and only returns the form fields.
        if (sapConfiguration.DataSource == "connectSapInstance")
        {
            entity.UserRatio = 40;
            entity.ExecutionRatio = 10;
            entity.TimeRatio = 10;
            entity.ObjectRatio = 10;
            entity.IntensityRatio = 30;

            SapConnectionDto sapConnectionDto = new SapConnectionDto();
            _serviceUtilities.Mapper.Map(entity, sapConnectionDto);
            await CreateOrUpdateRfcDataAsync(id, sapConnectionDto);
        }

        return await ConvertEntityToFormFields(entity);
    }

    /// <summary>
    /// The connection is required here, so an unknown project throws. Mapping the stored entity
    /// first and the request second lets the request's values override the stored ones. The RFC
    /// push happens whatever the data source is.
    /// </summary>
    public async Task<IEnumerable<HeatmapDto>> UpdateSapConfigurationHeatmapSettingsByProjectIdAsync(Guid projectId,
        SapHeatmapSettingsRequest sapHeatmapSettingsRequest)
    {
        SapConnectionEntity sapConnectionEntity = await GetSapConnectionEntityByProjectIdAsync(
            projectId, true);

        var sapConfiguration = new SapConfiguration();
        _serviceUtilities.Mapper.Map(sapConnectionEntity, sapConfiguration);
        _serviceUtilities.Mapper.Map(sapHeatmapSettingsRequest, sapConfiguration);
        // "***" is the sentinel that makes CreateOrUpdateSapConnectionEntityAsync keep the already
        // protected password, so the masked value is never protected and stored.
        sapConfiguration.Password = "***";

        SapConnectionEntity entity = await CreateOrUpdateSapConnectionEntityAsync(sapConnectionEntity.Id,
            sapConfiguration);

        SapConnectionDto sapConnectionDto = new SapConnectionDto();
        _serviceUtilities.Mapper.Map(entity, sapConnectionDto);
        return await CreateOrUpdateRfcDataAsync(sapConnectionDto.Id, sapConnectionDto);
    }


    /// <summary>
    /// Throws not found for an unknown connector id instead of returning empty fields.
    /// </summary>
    public async Task<IEnumerable<FormFieldDto>> GetConfigurationAsync(Guid connectorId)
    {
        SapConnectionEntity entity = await GetSapConnectionEntityByIdAsync(connectorId, true);
        return await ConvertEntityToFormFields(entity);
    }

    /// <summary>
    /// When throwErrorIfNotFound is false and no connection exists, entity is null and every
    /// setting falls back to its default. The same holds for a stored null ratio. For example, a
    /// missing connection yields User 40, Execution 10, Time 10, Object 10 and Intensity 30.
    /// </summary>
    public async Task<SapHeatmapSettingsResponse> GetSapHeatmapSettings(Guid projectId, bool throwErrorIfNotFound = true)
    {
        SapConnectionEntity entity = await GetSapConnectionEntityByProjectIdAsync(projectId, throwErrorIfNotFound);
        var sapHeatmapSettingsResponse = new SapHeatmapSettingsResponse
        {
            User = (entity?.UserRatio).GetValueOrDefault(40),
            Execution = (entity?.ExecutionRatio).GetValueOrDefault(10),
            Time = (entity?.TimeRatio).GetValueOrDefault(10),
            Object = (entity?.ObjectRatio).GetValueOrDefault(10),
            Intensity = (entity?.IntensityRatio).GetValueOrDefault(30)
        };
        return sapHeatmapSettingsResponse;
    }

    public async Task<AttachmentDto> UploadSapCsvData(Guid id, SapCsvUploadRequest sapCsvUploadRequest)
    {
        // await using keeps the stream open until HandleStreamAsync has finished, then disposes it
        // when the method returns.
        await using Stream fileStream = sapCsvUploadRequest.File.OpenReadStream();
        var command = new CreateAttachment
        {
            ObjectType = ObjectType.Project,
            ObjectId = sapCsvUploadRequest.ProjectId,
            AttachmentSource = AttachmentSource.SAP,
            FileSize = sapCsvUploadRequest.File.Length,
            FileName = sapCsvUploadRequest.File.FileName,
            Stream = fileStream
        }.UseCommandContext(_operationContextAccessor);

        return await _attachmentService.Service.HandleStreamAsync(command);
    }

    /// <summary>
    /// Loads the connection first, so an unknown id throws before any attachment is touched. With
    /// no file, the current configuration is returned unchanged.
    /// </summary>
    public async Task<IEnumerable<FormFieldDto>> UpdateConfigurationUploadCsv(Guid id,
        SapCsvUploadRequest sapCsvUploadRequest)
    {
        SapConnectionEntity entity = await GetSapConnectionEntityByIdAsync(id, true);
        if (sapCsvUploadRequest.File is null)
        {
            IEnumerable<FormFieldDto> formFieldsDto = await GetConfigurationAsync(id);
            return formFieldsDto;
        }

        // A previous CSV attachment is deleted before the new upload, so the connection references
        // one attachment at a time.
        if (!GuidExtensions.IsNullOrEmpty(entity.AttachmentId))
        {
            await DeleteAttachmentByIdAsync(entity.AttachmentId);
        }

        AttachmentDto attachment = await UploadSapCsvData(id, sapCsvUploadRequest);
        // The data source is "uploadFromCSV", so the password branch in
        // CreateOrUpdateSapConnectionEntityAsync and the RFC push in
        // CreateOrUpdateConfigurationAsync are both skipped.
        var sapConfiguration = new SapConfiguration
        {
            ConnectionId = id,
            DataSource = "uploadFromCSV",
            AttachmentId = attachment.Id,
            FileName = sapCsvUploadRequest.File.FileName
        }.UseCommandContext(_operationContextAccessor);

        IEnumerable<FormFieldDto> formFields = await CreateOrUpdateConfigurationAsync(id, sapConfiguration);

        return formFields;
    }

    /// <summary>
    /// Maps the DTO to an RFC request, sets the connector id and copies the ratios under the
    /// heatmap's own names: execution becomes Exes, object becomes Comp and intensity becomes
    /// Intense. Each null ratio takes the same default as in GetSapHeatmapSettings. The request is
    /// wrapped in a CreateHeatmap command for the connection's project with an RFC data source.
    /// </summary>
    public async Task<List<HeatmapDto>> CreateOrUpdateRfcDataAsync(Guid id, SapConnectionDto sapConnectionDto)
    {
        HeatmapSapRfcRequestDto heatmapSapRfcRequestDto =
            _serviceUtilities.Mapper.Map<HeatmapSapRfcRequestDto>(sapConnectionDto);
        // The stored password is in protected form, so it is unprotected before the request leaves
        // this service.
        heatmapSapRfcRequestDto.Password = await _dataProtectionService.UnprotectAsync(heatmapSapRfcRequestDto.Password);
        heatmapSapRfcRequestDto.ConnectorId = id;
        heatmapSapRfcRequestDto.User = sapConnectionDto.UserRatio.GetValueOrDefault(40);
        heatmapSapRfcRequestDto.Exes = sapConnectionDto.ExecutionRatio.GetValueOrDefault(10);
        heatmapSapRfcRequestDto.Time = sapConnectionDto.TimeRatio.GetValueOrDefault(10);
        heatmapSapRfcRequestDto.Comp = sapConnectionDto.ObjectRatio.GetValueOrDefault(10);
        heatmapSapRfcRequestDto.Intense = sapConnectionDto.IntensityRatio.GetValueOrDefault(30);
        var sapHeatmap = new CreateHeatmap
        {
            ProjectId = sapConnectionDto.TmProjectId,
            DataSource = DataSourceType.RFC,
            SapRfcRequest = heatmapSapRfcRequestDto
        }.UseCommandContext(_operationContextAccessor);
        return await _heatmapService.CreateOrUpdateAsync(sapHeatmap);
    }

    public async Task DeleteHeatmapDataOnConnectorDeleteAsync()
    {
        await _heatmapService.DeleteHeatmapDataOnConnectorDeleteAsync();
    }

    /// <summary>
    /// Deletion of the attachment is delegated to the heatmap service, not to the attachment
    /// service used for uploads.
    /// </summary>
    public async Task DeleteAttachmentByIdAsync(Guid id)
    {
        await _heatmapService.DeleteAttachmentAsync(id);
    }

    /// <summary>
    /// Requires a connection for the project. The entity is mapped straight to an RFC request, so
    /// unlike CreateOrUpdateRfcDataAsync no connector id or ratio defaults are set here.
    /// </summary>
    public async Task<IEnumerable<SapTransportDetailsResponseDto>> GetTransportDetailsAsync(
        SapTransportDetailsQueryRequestDto sapTransportDetailsQueryRequestDto)
    {
        SapConnectionEntity sapConnectionEntity =
            await GetSapConnectionEntityByProjectIdAsync(sapTransportDetailsQueryRequestDto.ProjectId, true);

        HeatmapSapRfcRequestDto heatmapSapRfcRequestDto =
            _serviceUtilities.Mapper.Map<HeatmapSapRfcRequestDto>(sapConnectionEntity);

        heatmapSapRfcRequestDto.Password = await _dataProtectionService.UnprotectAsync(heatmapSapRfcRequestDto.Password);

        return await _heatmapService.GetTransportDetailsAsync(sapTransportDetailsQueryRequestDto,
            heatmapSapRfcRequestDto);
    }

    /// <summary>
    /// Same lookup and password handling as GetTransportDetailsAsync; the transport names are
    /// passed through unchanged to the heatmap service.
    /// </summary>
    public async Task<IEnumerable<SapAnalyseTransportResponseDto>>
        AnalyseTransportsAsync(Guid projectId, IEnumerable<string> transports)
    {
        SapConnectionEntity sapConnectionEntity =
            await GetSapConnectionEntityByProjectIdAsync(projectId, true);

        HeatmapSapRfcRequestDto heatmapSapRfcRequestDto =
            _serviceUtilities.Mapper.Map<HeatmapSapRfcRequestDto>(sapConnectionEntity);

        heatmapSapRfcRequestDto.Password = await _dataProtectionService.UnprotectAsync(heatmapSapRfcRequestDto.Password);

        return await _heatmapService.AnalyseTransportsAsync(projectId, transports,
            heatmapSapRfcRequestDto);
    }

    /// <summary>
    /// Virtual hook that copies configuration values onto the tracked entity. It runs after the
    /// password step and before the token is checked.
    /// </summary>
    protected virtual void SafeMap(SapConfiguration configuration, SapConnectionEntity entity)
    {
        _serviceUtilities.Mapper.Map(configuration, entity);
    }

    /// <summary>
    /// Starts from the connector's full field dictionary and fills only the fields for the active
    /// data source, hiding the rest from the overview. The CSV branch exposes the attachment id, as
    /// a string, as the single possible value of csvFile.
    /// </summary>
    protected virtual async Task<ICollection<FormFieldDto>> ConvertEntityToFormFields(SapConnectionEntity entity)
    {
        IDictionary<string, FormFieldDto> fields = SapConnector.GetFormFields();
        fields["dataSource"].SetValue(entity.DataSource);

        // Any data source other than "connectSapInstance", including null, takes the CSV branch.
        if ("connectSapInstance".Equals(entity.DataSource))
        {
            fields["ipAddress"].SetValue(entity.IPAddress);
            fields["systemName"].SetValue(entity.SystemName);
            fields["systemNumber"].SetValue(entity.SystemNumber);
            fields["client"].SetValue(entity.Client);
            fields["username"].SetValue(entity.Username);
            fields["password"].SetValue(entity.Password);
            fields["pollingInterval"].SetValue(entity.PollingInterval);
            fields["timeUnit"].SetValue(entity.TimeUnit);
            fields["csvFile"].SetShowInOverview(false);
        }
        else
        {
            fields["ipAddress"].SetShowInOverview(false);
            fields["systemName"].SetShowInOverview(false);
            fields["systemNumber"].SetShowInOverview(false);
            fields["client"].SetShowInOverview(false);
            fields["username"].SetShowInOverview(false);
            fields["password"].SetShowInOverview(false);
            fields["pollingInterval"].SetShowInOverview(false);
            fields["timeUnit"].SetShowInOverview(false);
            fields["csvFile"].SetValue(entity.FileName);
            fields["csvFile"].SetPossibleValues(new[] { entity.AttachmentId.ToString() });
        }

        // The work is synchronous; Task.FromResult only wraps the dictionary's values.
        return await Task.FromResult(fields.Values);
    }

    /// <summary>
    /// Looks the connection up by primary key with the operation's cancellation token. When
    /// throwErrorIfNotFound is false and nothing matches, null is returned despite the non-nullable
    /// return type.
    /// </summary>
    private async Task<SapConnectionEntity> GetSapConnectionEntityByIdAsync(Guid id, bool throwErrorIfNotFound = true)
    {
        SapConnectionEntity? entity = await _dbContextProvider.GetDbContext().Connections
            .FindByIdAsync(id, _serviceUtilities.OperationContextAccessor.CancellationToken);
        if (throwErrorIfNotFound && entity is null)
        {
            throw new CustomNotFoundException(ErrorCodes.NotFound_ConnectorConnection, new KeyValuePair<string, object>("id", id));
        }

        return entity;
    }

    /// <summary>
    /// Returns the first connection whose TmProjectId matches. If several share a project,
    /// whichever the database returns first is used. No cancellation token is passed here.
    /// </summary>
    private async Task<SapConnectionEntity> GetSapConnectionEntityByProjectIdAsync(Guid projectId, bool throwErrorIfNotFound = true)
    {
        SapConnectionEntity? entity = await _dbContextProvider.GetDbContext().Connections
            .FirstOrDefaultAsync(x => x.TmProjectId == projectId);
        if (throwErrorIfNotFound && entity is null)
        {
            throw new CustomNotFoundException(ErrorCodes.NotFound_ConnectorConnection, new KeyValuePair<string, object>("projectId", projectId));
        }

        return entity;
    }

    /// <summary>
    /// Builds an UpdateConnectorCapabilities message from a new SapConnector's default capabilities
    /// and tags it with the entity id and the caller's correlation id.
    /// </summary>
    private async Task UpdateConnectorConfigurationAsync(SapConnectionEntity entity, Guid correlationId)
    {
        Capabilities capabilities = new SapConnector().GetDefaultCapabilities();

        var connectorConfigUpdate =
            _serviceUtilities.Mapper.Map<UpdateConnectorCapabilities>(capabilities);
        connectorConfigUpdate.Id = entity.Id;
        connectorConfigUpdate.CorrelationId = correlationId;
        // An empty IP address means no live connection is configured, so the message is a delete.
        // Otherwise it is a create or update.
        connectorConfigUpdate.UpdateMode =
            string.IsNullOrEmpty(entity.IPAddress) ? UpdateMode.Delete : UpdateMode.CreateOrUpdate;

        // Runs inside the open unit of work, before CompleteAsync. A failure here therefore stops
        // the unit of work from being completed.
        await _serviceUtilities.ServiceBus.Send(connectorConfigUpdate);
    }

    private async Task<SapConnectionEntity> CreateOrUpdateSapConnectionEntityAsync(Guid id,
        SapConfiguration sapConfiguration)
    {
        IUnitOfWork uow = _serviceUtilities.CreateTransactionUow(_dbContextProvider);
        try
        {
            // Uses the throwing lookup, so an unknown id fails here and no new entity is ever
            // created by this method.
            SapConnectionEntity entity = await GetSapConnectionEntityByIdAsync(id);

            if ("connectSapInstance".Equals(sapConfiguration.DataSource))
            {
                // A value of "***" keeps the stored protected password. Any other value is
                // protected before storage. Only the live-instance data source touches the
                // password at all.
                string protectedPassword = sapConfiguration.Password == "***"
                    ? entity.Password
                    : await _dataProtectionService.ProtectAsync(sapConfiguration.Password);
                entity.Password = protectedPassword;
            }

            // Set only the first time, so later saves keep the original polling timestamp.
            entity.LastRequirementsPolling ??= DateTime.UtcNow;

            SafeMap(sapConfiguration, entity);

            // The token is generated once, when missing, and then kept across updates.
            entity.Token = string.IsNullOrEmpty(entity.Token) ? Guid.NewGuid().ToString() : entity.Token;

            // Changes are saved before the bus message is sent. If Send throws, CompleteAsync is
            // skipped and the finally block disposes the unit of work without completing it.
            await uow.SaveChangesAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);
            await UpdateConnectorConfigurationAsync(entity, sapConfiguration.CorrelationId);
            await uow.CompleteAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);

            return entity;
        }
        finally
        {
            // Disposal runs on success and on failure alike, after CompleteAsync when it was
            // reached.
            uow?.Dispose();
        }
    }
}
