/*
 * Declares the heatmap service the controller depends on. It covers creating or updating heatmaps
 * from a command, reading plot data for a request, fetching aggregates through the SAP RFC
 * parameters, getting and analysing transport details, and removing heatmap data and attachments.
 * A second interface turns parsed CSV rows and a string-keyed Result map into Plotly plot data.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Heatmap.Abstractions.Commands;
using UiPath.TestManagementHub.Heatmap.Abstractions.DTOs;
using UiPath.TestManagementHub.Heatmap.Abstractions.RequestModels;
using UiPath.TestManagementHub.Heatmap.Abstractions.ResponseModels;
using UiPath.TestManagementHub.Heatmap.Abstractions.SAP.Models;
using Result = UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.Result;

namespace UiPath.TestManagementHub.Heatmap.Services;

public interface IHeatmapService
{
    Task<List<HeatmapDto>> CreateOrUpdateAsync(CreateHeatmap heatmapCommand);

    Task<HeatmapAggregatesRfcOutputParameter> FetchSapAggregatesInformationAsync(CreateHeatmap heatmapCommand);

    Task<HeatmapResponseDto<PlotlyDto>> GetAsync(HeatmapRequestDto heatmapRequestDto);

    Task DeleteHeatmapDataOnConnectorDeleteAsync();

    Task DeleteAttachmentAsync(Guid attachmentId);

    Task<List<SapTransportDetailsResponseDto>> GetTransportDetailsAsync(SapTransportDetailsQueryRequestDto sapTransportDetailsQueryRequestDto, HeatmapSapRfcRequestDto heatmapSapRfcRequestDto);

    Task<List<SapAnalyseTransportResponseDto>> AnalyseTransportsAsync(Guid projectId, IEnumerable<string> transports, HeatmapSapRfcRequestDto heatmapSapRfcRequestDto);
}

public interface IHeatmapUiFacade
{
    PlotlyDto GenerateHeatmapResponse(List<SapDataModelLite> dataList, IDictionary<string, Result> heatmapTestExecutionMap);
}
