/*
 * Contract for four asynchronous SAP RFC calls, each given the connection settings.
 * GetHeatmapRfcDataAsync takes the aggregates that FetchSapAggregatesInformationAsync returns, so
 * that call comes first. The other two query transport details by date range and analyse a list of
 * transport numbers.
 */
using UiPath.TestManagementHub.Heatmap.Abstractions.Enums;
using UiPath.TestManagementHub.Heatmap.Abstractions.RequestModels;
using UiPath.TestManagementHub.Heatmap.Abstractions.SAP.Models;

namespace UiPath.TestManagementHub.Heatmap.Abstractions.SAP.Abstracts;

public interface ISapRfcManager
{
    Task<GetHeatmapRfcOutputParameter> GetHeatmapRfcDataAsync(HeatmapSapRfcRequestDto heatmapSapRfcRequestDto, DateRangeType rangeType, HeatmapAggregatesRfcOutputParameter heatmapAggregatesRfcResponse);

    Task<HeatmapAggregatesRfcOutputParameter> FetchSapAggregatesInformationAsync(HeatmapSapRfcRequestDto heatmapSapRfcRequestDto);

    Task<SapTransportDetailsRfcOutputParameter> GetTransportDetailsAsync(
        HeatmapSapRfcRequestDto heatmapSapRfcRequestDto,
        SapTransportDetailsQueryRequestDto sapTransportDetailsQueryRequestDto);

    Task<SapAnalyseTransportRfcOutputParameter> AnalyseTransportsAsync(HeatmapSapRfcRequestDto heatmapSapRfcRequestDto, IEnumerable<string> transports);

}
