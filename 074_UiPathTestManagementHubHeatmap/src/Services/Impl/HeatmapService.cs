using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.Heatmap.Persistence;
using UiPath.TestManagementHub.Heatmap.Abstractions.DTOs;
using UiPath.TestManagementHub.Heatmap.Domain;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using System.Text;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Heatmap.Abstractions.SAP;
using UiPath.TestManagementHub.Heatmap.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.Heatmap.Abstractions.ResponseModels;
using UiPath.TestManagementHub.Heatmap.Abstractions.RequestModels;
using UiPath.TestManagementHub.Heatmap.Abstractions.Enums;
using UiPath.TestManagementHub.Heatmap.Abstractions.SAP.Models;
using UiPath.TestManagementHub.Heatmap.Abstractions.SAP.Abstracts;
using SapCo2.Wrapper.Exception;
using SapCo2.Wrapper.Enumeration;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.Heatmap.Helper;

namespace UiPath.TestManagementHub.Heatmap.Services.Impl;

[UnitOfWork]
public class HeatmapService : BaseEntityService<HeatmapDbContext, HeatmapEntity, HeatmapDto, HeatmapKey>, IHeatmapService
{
    private readonly IAttachmentService _attachmentService;
    private readonly IHeatmapUiFacade _heatmapUiFacade;
    private readonly ITestCaseLogService _testCaseLogService;
    private readonly IConnectorService _connectorService;
    private readonly ISapRfcManager _sapRfcManager;

    public HeatmapService(IAttachmentService attachmentService,
        IDbContextProvider<HeatmapDbContext> dbContextProvider,
        IHeatmapUiFacade heatmapUiFacade,
        ITestCaseLogService testCaseLogService,
        IConnectorService connectorService,
        ISapRfcManager sapRfcManager,
        IServiceUtilities<HeatmapService> serviceUtilities)
    : base(dbContextProvider, serviceUtilities)
    {
        _attachmentService = attachmentService;
        _heatmapUiFacade = heatmapUiFacade;
        _testCaseLogService = testCaseLogService;
        _connectorService = connectorService;
        _sapRfcManager = sapRfcManager;
    }
    /// <summary>
    /// Fetches SAP aggregate information based on the provided <see cref="CreateHeatmap"/> command.
    /// </summary>
    /// <param name="heatmapCommand">
    /// The <see cref="CreateHeatmap"/> instance containing the necessary metadata to fetch SAP aggregate data.
    /// </param>
    /// <returns>
    /// A <see cref="Task{TResult}"/> representing the asynchronous operation.
    /// The result contains a <see cref="HeatmapAggregatesRfcOutputParameter"/> object with SAP aggregate information.
    /// </returns>
    /// <exception cref="System.Exception">
    /// Thrown when an unexpected error occurs during SAP data retrieval or analysis.
    /// </exception>
    public async Task<HeatmapAggregatesRfcOutputParameter> FetchSapAggregatesInformationAsync(CreateHeatmap heatmapCommand)
    {
        try
        {
            return await _sapRfcManager.FetchSapAggregatesInformationAsync(heatmapCommand.SapRfcRequest);
        }
        catch (System.Exception ex)
        {
            AnalyzeAndThrowSapRfcException(heatmapCommand.ConnectionId, ex);
            // Reached only for exceptions that AnalyzeAndThrowSapRfcException did not translate;
            // the original exception is then rethrown unchanged.
            _logger.LogError(ex, "SAP RFC exception occured for ProjectId : {heatmapCommand.ProjectId} - {ex.Message}", heatmapCommand.ProjectId, ex.Message);
            throw;
        }
    }

    /// <summary>
    /// Creates or updates SAP heatmap data based on the provided command,
    /// including optional SAP connector data fetching and type checks.
    /// </summary>
    /// <param name="heatmapCommand">
    /// The heatmap command containing metadata and settings.
    /// </param>
    /// <returns>
    /// A <see cref="Task{TResult}"/> representing the asynchronous operation, which returns
    /// a list of saved <see cref="HeatmapDto"/> entities.
    /// </returns>
    public async Task<List<HeatmapDto>> CreateOrUpdateAsync(CreateHeatmap heatmapCommand)
    {
        List<HeatmapEntity> entityList = await FetchHeatmapEntity();
        List<HeatmapEntity> savedEntityList = new();
        switch (heatmapCommand.DataSource)
        {
            case DataSourceType.CSV:
                savedEntityList = await IngestCsvDataAsync(entityList, heatmapCommand);
                break;

            case DataSourceType.RFC:
                try
                {
                    HeatmapAggregatesRfcOutputParameter heatmapAggregatesRfcResponse = await _sapRfcManager.FetchSapAggregatesInformationAsync(heatmapCommand.SapRfcRequest);
                    savedEntityList = await IngestRfcDataAsync(entityList, heatmapCommand, heatmapAggregatesRfcResponse);
                }
                catch (System.Exception ex)
                {
                    AnalyzeAndThrowSapRfcException(heatmapCommand.ConnectionId, ex);
                    _logger.LogError(ex, "SAP RFC exception occured for ProjectId : {heatmapCommand.ProjectId} - {ex.Message}", heatmapCommand.ProjectId, ex.Message);
                    throw;
                }
                break;
        }

        return _mapper.Map<List<HeatmapDto>>(savedEntityList);
    }

    /// <summary>
    /// Deletes the heatmap data on connector delete.
    /// </summary>
    public async Task DeleteHeatmapDataOnConnectorDeleteAsync()
    {
        // Both sources are cleared without an explicit unit of work. Row deletion relies on the
        // class-level UnitOfWork attribute to commit, while attachment deletes happen right away.
        List<HeatmapEntity> entityList = await FetchHeatmapEntity();
        await DeleteEntityAndAttachmentBySourceTypeAsync(entityList, DataSourceType.RFC);
        await DeleteEntityAndAttachmentBySourceTypeAsync(entityList, DataSourceType.CSV);
    }

    /// <summary>
    /// Retrieves the heatmap data based on the provided request DTO.
    /// </summary>
    /// <param name="heatmapRequestDto">The DTO containing the request parameters for the heatmap data.</param>
    /// <returns>
    /// A <see cref="HeatmapResponseDto"/> containing the heatmap data, including the data source, range type, 
    /// last updated timestamp, start and end periods, and the plotly data.
    /// </returns>
    public async Task<HeatmapResponseDto<PlotlyDto>> GetAsync(HeatmapRequestDto heatmapRequestDto)
    {
        IEnumerable<ConnectorDto> connectors = await _connectorService.GetAllByProjectIdAsync(heatmapRequestDto.ProjectId);
        // Heatmap data is served only while the project has a SapHeatmap connector, even when
        // stored entities still exist.
        if (!connectors.Any(x => x.TypeAsString == Common.Enums.ConnectorType.Sap.ToString()))
        {
            throw new CustomNotFoundException(ErrorCodes.NotFound_Connector, new KeyValuePair<string, object>("projectId", heatmapRequestDto.ProjectId));
        }

        HeatmapResponseDto<PlotlyDto> response = new();
        List<HeatmapEntity> entityList = await FetchHeatmapEntity();
        HeatmapEntity entity;
        // File data takes priority and ignores the requested range, since only one file heatmap
        // exists. The chosen source is written back into the request DTO, so the not-found error
        // below reports it.
        if (entityList.Any(x => x.DataSource == DataSourceType.CSV))
        {
            heatmapRequestDto.DataSource = DataSourceType.CSV;
            // This takes the first entity of any source. That is correct only while the file and
            // RFC sources stay exclusive, which both ingest paths enforce.
            entity = entityList.FirstOrDefault();
        }
        else
        {
            heatmapRequestDto.DataSource = DataSourceType.RFC;
            // RFC heatmaps are stored one per range (six months, month, week), so the requested
            // RangeType picks one.
            entity = entityList.FirstOrDefault(x => x.DataSource == DataSourceType.RFC && x.RangeType == heatmapRequestDto.RangeType);
        }
        if (entity == null)
        {
            throw new CustomNotFoundException(ErrorCodes.NotFound_HeatmapEntity, new KeyValuePair<string, object>("parameter", heatmapRequestDto));
        }
        DownloadDto download = await _attachmentService.GetDownloadStreamForIdAsync(entity.AttachmentId);
        if (download == null)
        {
            throw new CustomNotFoundException(ErrorCodes.Attachments_Attachment_Not_Found, new KeyValuePair<string, object>("id", entity.AttachmentId));
        }

        // Deserialization.
        List<SapDataModelLite> sapDataModelLite = SerializationHelper.Deserialize<List<SapDataModelLite>>(download.Stream);

        // Any other TopTransactions value keeps every row in stored order. Top10 and Top20 sort by
        // FinalRating descending first, so ties keep their stored order.
        switch (heatmapRequestDto.TopTransactions)
        {
            case TopTransactionType.Ten:
                sapDataModelLite = sapDataModelLite.OrderByDescending(x => x.FinalRating).Take(10).ToList();
                break;
            case TopTransactionType.Twenty:
                sapDataModelLite = sapDataModelLite.OrderByDescending(x => x.FinalRating).Take(20).ToList();
                break;
        }

        IDictionary<string, Result> heatmapTestExecutionMap = await FetchHeatmapTestExecutionMap(sapDataModelLite);
        response.Payload = _heatmapUiFacade.GenerateHeatmapResponse(sapDataModelLite, heatmapTestExecutionMap);

        response.DataSource = TitleCase(entity.DataSource.ToString());
        response.RangeType = TitleCase(entity.RangeType.ToString());
        response.LastUpdated = entity.Updated;
        response.StartPeriod = ConvertToDisplayDateFormat(entity.StartPeriod);
        response.EndPeriod = ConvertToDisplayDateFormat(entity.EndPeriod);
        return response;
    }

    /// <summary>
    /// Deletes the attachment with the specified identifier.
    /// Errors while deleting are logged and not rethrown.
    /// </summary>
    /// <param name="attachmentId">The unique identifier of the attachment to be deleted.</param>
    /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
    public async Task DeleteAttachmentAsync(Guid attachmentId)
    {
        DeleteAttachment deleteCommand = new DeleteAttachment
        {
            Id = attachmentId,
        }.UseCommandContext(_operationContextAccessor);
        // Errors are swallowed so that a missing or stuck attachment never blocks replacing or
        // deleting heatmap rows.
        try
        {
            await _attachmentService.DeleteAsync(deleteCommand);
        }
        catch (System.Exception ex)
        {
            _logger.LogError(ex, "Error while deleting heatmap json attachments");
        }
    }
    /// <summary>
    /// Gets the SAP transport details
    /// </summary>
    /// <returns>SapTransportDetailsResponseDto</returns>
    public async Task<List<SapTransportDetailsResponseDto>> GetTransportDetailsAsync(SapTransportDetailsQueryRequestDto sapTransportDetailsQueryRequestDto, HeatmapSapRfcRequestDto heatmapSapRfcRequestDto)
    {
        IEnumerable<ConnectorDto> connectors = await _connectorService.GetAllByProjectIdAsync(sapTransportDetailsQueryRequestDto.ProjectId);
        if (!connectors.Any(x => x.TypeAsString == Common.Enums.ConnectorType.Sap.ToString()))
        {
            throw new CustomNotFoundException(ErrorCodes.NotFound_Connector, new KeyValuePair<string, object>("projectId", sapTransportDetailsQueryRequestDto.ProjectId));
        }

        SapTransportDetailsRfcOutputParameter sapTransportDetails = new();
        try
        {
            sapTransportDetails = await _sapRfcManager.GetTransportDetailsAsync(heatmapSapRfcRequestDto, sapTransportDetailsQueryRequestDto);
        }
        catch (System.Exception ex)
        {
            AnalyzeAndThrowSapRfcException(heatmapSapRfcRequestDto.ConnectorId, ex);
            _logger.LogError(ex, "SAP RFC exception occured for ProjectId : {sapTransportDetailsQueryRequestDto.ProjectId} - {ex.Message}", sapTransportDetailsQueryRequestDto.ProjectId, ex.Message);
            throw;
        }
        List<SapTransportDetailsResponseDto> sapTransportDetailsResponseDto = _serviceUtilities.Mapper.Map<List<SapTransportDetailsResponseDto>>(sapTransportDetails.TransportDetails);
        return sapTransportDetailsResponseDto;
    }

    /// <summary>
    /// Analyzes the transport order and returns the tCode that has been impacted to taking the defined action.
    /// </summary>
    public async Task<List<SapAnalyseTransportResponseDto>> AnalyseTransportsAsync(Guid projectId, IEnumerable<string> transports, HeatmapSapRfcRequestDto heatmapSapRfcRequestDto)
    {
        IEnumerable<ConnectorDto> connectors = await _connectorService.GetAllByProjectIdAsync(projectId);
        if (!connectors.Any(x => x.TypeAsString == Common.Enums.ConnectorType.Sap.ToString()))
        {
            throw new CustomNotFoundException(ErrorCodes.NotFound_Connector, new KeyValuePair<string, object>("id", heatmapSapRfcRequestDto.ConnectorId));
        }

        SapAnalyseTransportRfcOutputParameter sapAnalyseTransportDetails = new();
        try
        {
            sapAnalyseTransportDetails = await _sapRfcManager.AnalyseTransportsAsync(heatmapSapRfcRequestDto, transports);
        }
        catch (System.Exception ex)
        {
            AnalyzeAndThrowSapRfcException(heatmapSapRfcRequestDto.ConnectorId, ex);
            _logger.LogError(ex, "SAP RFC exception occured for ProjectId : {projectId} - {ex.Message}", projectId, ex.Message);
            throw;
        }

        //Map
        return _serviceUtilities.Mapper.Map<List<SapAnalyseTransportResponseDto>>(sapAnalyseTransportDetails.TCodesImpacted);
    }
    /// <summary>
    /// Overrides the GetEntityIdPredicate method to provide a custom expression for filtering HeatmapEntity by HeatmapKey.
    /// </summary>
    /// <param name="id">The HeatmapKey used to filter the HeatmapEntity.</param>
    /// <returns>An expression that filters HeatmapEntity based on the provided HeatmapKey.</returns>
    protected override Expression<Func<HeatmapEntity, bool>> GetEntityIdPredicate(HeatmapKey id)
    {
        // Entities are keyed by data source and range type, not Id, so updates find the row with
        // the predicate built by HeatmapKey.
        return id.GetLogicPredicate();
    }

    /// <summary>
    /// Converts a date string in SAP format (20220405.00:00:00.0 or 20221222) 
    /// to a display date format (e.g., "4/5/2022" or "12/22/2022").
    /// </summary>
    /// <param name="strDate">The SAP date string to convert.</param>
    /// <returns>A formatted date string in "M/d/yyyy" format.</returns>
    private static string ConvertToDisplayDateFormat(string strDate)
    {
        if (string.IsNullOrWhiteSpace(strDate))
        {
            return strDate;
        }
        // A display example: "20220405.00:00:00.0" or "20220405" becomes "4/5/2022", with no zero
        // padding and fixed month/day/year order in every culture. Null or blank input is returned
        // as is.
        var dt = SapDateTimeHelper.ParseSapDateString(strDate);
        return $"{dt.Month}/{dt.Day}/{dt.Year}";
    }

    /// <summary>
    /// Maps the response received from SAP RFC to a list of SapDataModelLite objects.
    /// </summary>
    /// <param name="getHeatmapRfcOutputParameter">The parameter containing the response from SAP RFC.</param>
    /// <returns>A list of SapDataModelLite objects mapped from the SAP RFC response.</returns>
    private static List<SapDataModelLite> MapSapResponse(GetHeatmapRfcOutputParameter getHeatmapRfcOutputParameter)
    {
        List<SapDataModelLite> sapHeatmapList = new();
        foreach (GetHeatmapRfcOutputDirectory item in getHeatmapRfcOutputParameter.FinalHeatmap)
        {
            var moduleName = GetModuleName(item);
            SapDataModelLite sapDataModel = new()
            {
                Activity = item.Activity,
                DevelopmentObjects = ParseLongFromString(item.DevelopObjects),
                Dialogs = ParseLongFromString(item.Dialogs),
                ExecutionTime = ParseLongFromString(item.ExecutionTime),
                FinalRating = ParseDoubleFromString(item.FinalRatio),
                Module = moduleName,
                Transaction = item.TCode,
                TypeOfActivity = item.TypeOfActivity,
                Users = ParseLongFromString(item.Users)
            };
            sapHeatmapList.Add(sapDataModel);
        }

        return sapHeatmapList;
    }

    /// <summary>
    /// Retrieves the module name from the provided <see cref="GetHeatmapRfcOutputDirectory"/> item.
    /// </summary>
    /// <param name="item">The item containing the role and module name.</param>
    /// <returns>A string representing the module name.</returns>
    private static string GetModuleName(GetHeatmapRfcOutputDirectory item)
    {
        string role = item.Role;
        string moduleName = item.ModuleName;
        if (!string.IsNullOrWhiteSpace(role))
        {
            // A role such as "X->FI" gives module "FI". With no "->", or an empty role, the RFC
            // ModuleName is used. Only the second segment counts, so "A->B->C" gives "B".
            string[] parts = role.Split("->");
            if (parts.Length > 1)
            {
                moduleName = parts[1];
            }
        }

        return moduleName;
    }

    /// <summary>
    /// Ingests RFC data asynchronously and updates the heatmap entities.
    /// </summary>
    /// <param name="entityList">The list of existing heatmap entities from the DB.</param>
    /// <param name="heatmapCommand">The command containing heatmap creation information.</param>
    /// <param name="heatmapAggregatesRfcResponse">The response containing aggregate RFC data and date ranges.</param>
    /// <returns>A list of saved or updated <see cref="HeatmapEntity"/> objects.</returns>
    private async Task<List<HeatmapEntity>> IngestRfcDataAsync(List<HeatmapEntity> entityList, CreateHeatmap heatmapCommand, HeatmapAggregatesRfcOutputParameter heatmapAggregatesRfcResponse)
    {
        List<HeatmapEntity> savedEntityList = new();
        List<HeatmapEntity> rfcEntityList = entityList.Where(x => x.DataSource == DataSourceType.RFC).ToList();
        // The connector id is copied so that exception translation on failure reports the
        // connector used for this request.
        heatmapCommand.ConnectionId = heatmapCommand.SapRfcRequest.ConnectorId;
        List<DateRangeType> rangeTypeList = new()
        {
            UiPath.TestManagementHub.Heatmap.Abstractions.Enums.DateRangeType.SIX_MONTHS,
            UiPath.TestManagementHub.Heatmap.Abstractions.Enums.DateRangeType.MONTH,
            UiPath.TestManagementHub.Heatmap.Abstractions.Enums.DateRangeType.WEEK
        };

        // The three range fetches run concurrently, so results land in a thread-safe bag in
        // completion order, not in list order. Nothing below depends on that order because each
        // response carries its own RangeType.
        ConcurrentBag<GetHeatmapRfcOutputParameter> heatmapRfcResponseBag = new();
        IEnumerable<Task> tasks = rangeTypeList.Select(async item =>
        {
            var response = await _sapRfcManager.GetHeatmapRfcDataAsync(heatmapCommand.SapRfcRequest, item, heatmapAggregatesRfcResponse);
            heatmapRfcResponseBag.Add(response);
        });
        // Every SAP call finishes before the transaction unit of work opens, so a failed fetch
        // leaves stored entities and attachments untouched. If any of the three fails, WhenAll
        // rethrows and nothing is written.
        await Task.WhenAll(tasks);

        var uow = _serviceUtilities.CreateTransactionUow<HeatmapDbContext>(_dbContextProvider);

        try
        {
            foreach (GetHeatmapRfcOutputParameter heatmapRfcResponse in heatmapRfcResponseBag)
            {
                // The same command object is reused across iterations, so every field set below
                // must be set again on each pass. Otherwise values from the previous range would
                // carry into this one.
                heatmapCommand.RangeType = heatmapRfcResponse.RangeType;
                List<SapDataModelLite> sapHeatmapList = MapSapResponse(heatmapRfcResponse);
                // The RFC file name includes the start period, for example
                // "rfc-week-20220405.json". CSV names leave it out, for example "file-month.json".
                var fileName = $"{heatmapCommand.DataSource.ToString().ToLower()}-{heatmapCommand.RangeType.ToString().ToLower()}-{heatmapRfcResponse.StartPeriod}.json";

                var rfcEntity = rfcEntityList.FirstOrDefault(x => x.RangeType == heatmapCommand.RangeType);
                if (rfcEntity != null)
                {
                    // Copies the stored entity onto the command first, so fields the RFC response
                    // does not set keep their saved values. The attachment, period and range are
                    // then overwritten.
                    _serviceUtilities.Mapper.Map(rfcEntity, heatmapCommand);
                    // The old attachment is deleted before the new upload. DeleteAttachmentAsync
                    // logs and swallows errors, so a failed delete leaves an orphaned file instead
                    // of stopping the ingest.
                    await DeleteAttachmentAsync(rfcEntity.AttachmentId);

                    AttachmentDto attachmentDto = await UploadAttachmentAsync(sapHeatmapList, heatmapCommand.ProjectId, fileName);
                    heatmapCommand.AttachmentId = attachmentDto.Id;
                    heatmapCommand.StartPeriod = heatmapRfcResponse.StartPeriod;
                    heatmapCommand.EndPeriod = heatmapRfcResponse.EndPeriod;

                    var response = await UpdateEntityAsync(heatmapCommand, new HeatmapKey(heatmapCommand.DataSource, heatmapCommand.RangeType));
                    savedEntityList.Add(response);
                }
                else
                {
                    AttachmentDto attachmentDto = await UploadAttachmentAsync(sapHeatmapList, heatmapCommand.ProjectId, fileName);
                    // New entities get a fresh Id on each pass, because the command object is
                    // shared across ranges.
                    heatmapCommand.Id = Guid.NewGuid();
                    heatmapCommand.AttachmentId = attachmentDto.Id;
                    heatmapCommand.StartPeriod = heatmapRfcResponse.StartPeriod;
                    heatmapCommand.EndPeriod = heatmapRfcResponse.EndPeriod;

                    var response = await CreateEntityAsync(heatmapCommand);
                    savedEntityList.Add(response);
                }
            }

            // Delete the Heatmap file upload.
            if (entityList.Any())
            {
                await DeleteEntityAndAttachmentBySourceTypeAsync(entityList, DataSourceType.CSV);
            }

            await uow.CompleteAsync();
            return savedEntityList;
        }
        finally
        {
            uow?.Dispose();
        }
    }

    /// <summary>
    /// Ingests CSV data and updates the heatmap entities accordingly.
    /// </summary>
    /// <param name="entityList">The list of existing heatmap entities.</param>
    /// <param name="heatmapCommand">The command containing heatmap creation information.</param>
    /// <returns>A list of saved or updated <see cref="HeatmapEntity"/> objects.</returns>
    private async Task<List<HeatmapEntity>> IngestCsvDataAsync(List<HeatmapEntity> entityList, CreateHeatmap heatmapCommand)
    {
        List<HeatmapEntity> savedEntityList = new();
        HeatmapEntity entity = entityList.FirstOrDefault(x => x.DataSource == DataSourceType.CSV);
        (var sapHeatmapList, HeatmapMetaDataInfo rangeAndStartPeriod) = await CsvReader.ReadSapDataLiteAsync(heatmapCommand.Stream);
        // An empty CSV makes no change and returns the existing entities unchanged, including RFC
        // ones, even though the caller expects saved entities.
        if (!sapHeatmapList.Any())
        {
            return entityList;
        }

        var fileName = heatmapCommand.DataSource.ToString().ToLower()
            + "-" + rangeAndStartPeriod.RangeType.ToString().ToLower() + ".json";

        var uow = _serviceUtilities.CreateTransactionUow<HeatmapDbContext>(_dbContextProvider);
        AttachmentDto attachmentDto;
        try
        {
            if (entity != null)
            {
                // At most one file-sourced entity is kept. Its key is rebuilt from the range read
                // out of the CSV, so a new upload with a different range updates under the new
                // key.
                _serviceUtilities.Mapper.Map(entity, heatmapCommand);
                await DeleteAttachmentAsync(entity.AttachmentId);

                attachmentDto = await UploadAttachmentAsync(sapHeatmapList, heatmapCommand.ProjectId, fileName);
                heatmapCommand.AttachmentId = attachmentDto.Id;
                heatmapCommand.RangeType = rangeAndStartPeriod.RangeType;
                heatmapCommand.StartPeriod = rangeAndStartPeriod.StartPeriod;
                var response = await UpdateEntityAsync(heatmapCommand, new HeatmapKey(heatmapCommand.DataSource, heatmapCommand.RangeType));
                savedEntityList.Add(response);
            }
            else
            {
                attachmentDto = await UploadAttachmentAsync(sapHeatmapList, heatmapCommand.ProjectId, fileName);
                heatmapCommand.AttachmentId = attachmentDto.Id;
                heatmapCommand.RangeType = rangeAndStartPeriod.RangeType;
                heatmapCommand.StartPeriod = rangeAndStartPeriod.StartPeriod;
                var response = await CreateEntityAsync(heatmapCommand);
                savedEntityList.Add(response);
            }

            // Delete the Heatmap connector.
            if (entityList.Any())
            {
                await DeleteEntityAndAttachmentBySourceTypeAsync(entityList, DataSourceType.RFC);
            }

            await uow.CompleteAsync();
            return savedEntityList;
        }
        finally
        {
            uow?.Dispose();
        }
    }

    /// <summary>
    /// Deletes heatmap entities and their associated attachments based on the specified data source type.
    /// </summary>
    /// <param name="entityList">
    /// The list of all <see cref="HeatmapEntity"/> objects fetched from the database.
    /// </param>
    /// <param name="dataSource">
    /// The <see cref="DataSourceType"/> to filter and delete associated entities.
    /// </param>
    /// <returns>
    /// A <see cref="Task"/> representing the asynchronous operation.
    /// </returns>
    /// <remarks>
    /// This method filters the entities by the specified <paramref name="dataSource"/>, removes them from the database,
    /// and deletes their associated attachments.
    /// </remarks>
    private async Task DeleteEntityAndAttachmentBySourceTypeAsync(List<HeatmapEntity> entityList, DataSourceType dataSource)
    {
        // This is a lazy query, enumerated twice, by RemoveRange and by the loop. It stays stable
        // because entityList is not changed in between.
        IEnumerable<HeatmapEntity> entitiesToBeDeleted = entityList.Where(x => x.DataSource == dataSource);
        // RemoveRange only marks the rows; they are deleted when the surrounding unit of work
        // completes. The attachments, though, are deleted right away, one by one.
        GetEntitySet().RemoveRange(entitiesToBeDeleted);
        foreach (HeatmapEntity entity in entitiesToBeDeleted)
        {
            await DeleteAttachmentAsync(entity.AttachmentId);
        }
    }

    private async Task<AttachmentDto> UploadHeatmapLiteDataStreamAsync(Stream stream, Guid objectId, string fileName)
    {
        CreateAttachment command = new CreateAttachment
        {
            AttachmentSource = AttachmentSource.Json,
            ObjectId = objectId,
            UserId = _operationContextAccessor.OperationContext.UserContext?.UserId,
            Stream = stream,
            FileSize = stream.Length,
            FileName = fileName,
            FileExtension = Path.GetExtension(fileName),
            ObjectType = Common.Enums.ObjectType.DocumentUnderstandingProject
        }.UseCommandContext(_operationContextAccessor);

        return await _attachmentService.HandleStreamAsync(command);
    }
    private async Task<AttachmentDto> UploadAttachmentAsync(List<SapDataModelLite> sapHeatmapList, Guid objectId, string fileName)
    {
        UTF8Encoding utf8Encoding = new();
        // Serialized as UTF-8 JSON. GetAsync reads this list back with SerializationHelper, so the
        // two formats must stay compatible.
        byte[] byteArray = utf8Encoding.GetBytes(JsonConvert.SerializeObject(sapHeatmapList));
        AttachmentDto attachmentDto;
        using (MemoryStream stream = new(byteArray))
        {
            // The stream is disposed after HandleStreamAsync returns, so the attachment service
            // must read it fully before then.
            attachmentDto = await UploadHeatmapLiteDataStreamAsync(stream, objectId, fileName);
        }
        return attachmentDto;

    }
    private async Task<List<HeatmapEntity>> FetchHeatmapEntity()
    {
        return await GetQueryable().ToListAsync();
    }

    private async Task<IDictionary<string, Result>> FetchHeatmapTestExecutionMap(List<SapDataModelLite> sapDataModelLite)
    {
        // Test cases are linked to transactions by labels of the form "TRAN:<tcode>"; for example,
        // tcode VA01 becomes "TRAN:VA01".
        List<string> labelsList = sapDataModelLite.Select(x => x.Transaction).Select(x => "TRAN:" + x).ToList();
        IEnumerable<TestCaseLogByTestCaseLabelDto> heatmapTestExecutionMappingDataList = await _testCaseLogService.GetByTestCaseLabelsAsync(labelsList);
        // Keeps the first log per label and test case. That is the latest result only if the
        // service returns logs newest first.
        List<TestCaseLogByTestCaseLabelDto> heatmapLatestExecutionResult = heatmapTestExecutionMappingDataList.GroupBy(x => new { x.Label, x.TestCaseId }).Select(x => x.First()).ToList();
        Dictionary<string, Result> heatmapTestExecutionMap = new();

        foreach (TestCaseLogByTestCaseLabelDto item in heatmapLatestExecutionResult)
        {
            if (!heatmapTestExecutionMap.ContainsKey(item.Label))
            {
                heatmapTestExecutionMap.Add(item.Label, item.Result);
            }
            else
            {
                // If several test cases share a label, one failure marks the whole label as
                // failed. Other results keep whichever came first.
                if (item.Result == Result.Failed)
                {
                    heatmapTestExecutionMap[item.Label] = Result.Failed;
                }
            }
        }
        return heatmapTestExecutionMap;
    }

    private static string TitleCase(string strText)
    {
        TextInfo tt = CultureInfo.InvariantCulture.TextInfo;
        // Lowercasing first is required, because ToTitleCase leaves all-caps words alone. For
        // example, "SIXMONTHS" stays as is, but "sixmonths" becomes "Sixmonths".
        return tt.ToTitleCase(strText.ToLower());
    }

    /// <summary>
    /// Both parsers throw on empty, malformed or, for ulong, negative or overflowing SAP values.
    /// One bad row fails the whole RFC ingest before anything is saved.
    /// </summary>
    private static double ParseDoubleFromString(string value) => double.Parse(value, CultureProvider.DefaultCulture);
    private static ulong ParseLongFromString(string value) => ulong.Parse(value, CultureProvider.DefaultCulture);

    /// <summary>
    /// Throws only for the two recognised cases: a missing RFC library becomes a not-found error
    /// and a logon or communication failure becomes a connector configuration error. Callers
    /// therefore log and rethrow only exceptions this method did not translate.
    /// </summary>
    private void AnalyzeAndThrowSapRfcException(Guid connectionId, System.Exception ex)
    {
        // If SAP RFC library is not found then through CustomNotFoundException
        if (ex is RfcLibraryNotFoundException)
        {
            _logger.LogError(ex, "The SAP RFC libraries were not found for connectionId : {connectionId} - {ex.Message}", connectionId, ex.Message);
            throw new CustomNotFoundException(ErrorCodes.SAP_RFC_Libraries_Not_Found, new KeyValuePair<string, object>("connectorId", connectionId));
        }
        // SAP failures are recognised by searching the exception message for the result-code
        // names; any other exception returns from here so the caller logs it and rethrows the
        // original.
        if (ex.Message.Contains(RfcResultCodes.RFC_LOGON_FAILURE.ToString()) || ex.Message.Contains(RfcResultCodes.RFC_COMMUNICATION_FAILURE.ToString()))
        {
            _logger.LogError(ex, "SAP RFC configuration is invalid for connectionId : {connectionId} - {ex.Message}", connectionId, ex.Message);
            throw new Common.Exceptions.ConnectorConfigurationException(ApplicationErrorCode.Bpmn_Invalid_Bpmn_File, ErrorCodes.Validation_SAP_Invalid_Configuration, ex);
        }
    }
}
