/*
 * Calls SAP function modules over RFC to read heatmap aggregates, per-period heatmap data,
 * transport details and transport analysis. Each public method builds its own client from the
 * connection fields of a HeatmapSapRfcRequestDto via CreateSapClient, fills an RFC parameter
 * object, and runs one named function module. GetHeatmapRfcDataAsync must be given the output of
 * FetchSapAggregatesInformationAsync, because it reads the component and period from that output.
 * Every call except the aggregates fetch runs inside Retry.IfThrowsAsync.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using SapCo2.Abstract;
using SapCo2.Wrapper.Exception;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Heatmap.Abstractions.Enums;
using UiPath.TestManagementHub.Heatmap.Abstractions.RequestModels;
using UiPath.TestManagementHub.Heatmap.Abstractions.SAP.Abstracts;
using UiPath.TestManagementHub.Heatmap.Abstractions.SAP.Models;
using UiPath.TestManagementHub.Heatmap.Helper;

namespace UiPath.TestManagementHub.Heatmap.SAP.Managers;

public class SapRfcManager : ISapRfcManager
{
    /// <summary>
    /// Used only in CreateSapClient, to resolve an IRfcClient.
    /// </summary>
    private readonly IServiceProvider _serviceProvider;
    private readonly ILogger<SapRfcManager> _logger;

    public SapRfcManager(IServiceProvider serviceProvider,
        ILogger<SapRfcManager> logger)
    {
        _serviceProvider = serviceProvider;
        _logger = logger;
    }
    
    /// <summary>
    /// Runs the aggregates module with no input parameters and no retry. Its result is the
    /// aggregates argument that GetHeatmapRfcDataAsync expects.
    /// </summary>
    public async Task<HeatmapAggregatesRfcOutputParameter> FetchSapAggregatesInformationAsync(HeatmapSapRfcRequestDto heatmapSapRfcRequestDto)
    {
        var sapClient = CreateSapClient(heatmapSapRfcRequestDto);
        return await sapClient.ExecuteRfcAsync<HeatmapAggregatesRfcOutputParameter>("/UIPATH/GET_AGGREGATES_RFC");
    }
    
    public async Task<GetHeatmapRfcOutputParameter> GetHeatmapRfcDataAsync(
        HeatmapSapRfcRequestDto heatmapSapRfcRequestDto, 
        DateRangeType rangeType,
        HeatmapAggregatesRfcOutputParameter heatmapAggregatesRfcResponse)
    {
        var sapClient = CreateSapClient(heatmapSapRfcRequestDto);
        var response = new GetHeatmapRfcOutputParameter();

        // If rangeType is none of the three cases, these stay empty and the component check below
        // throws.
        var componentName = string.Empty;
        var periodStart = string.Empty;
        var periodEnd = string.Empty;
        var isSuccess = true;
        switch (rangeType)
        {
            case DateRangeType.DAY:
                // Each case reads the last entry of the matching directory. A null or empty
                // directory gives null for all three values, and those nulls reach the parse and
                // the component check below.
                componentName = heatmapAggregatesRfcResponse.DayDirectory?.LastOrDefault()
                    ?.Component;
                periodStart = heatmapAggregatesRfcResponse.DayDirectory?.LastOrDefault()
                    ?.FirstRecDy;
                periodEnd = heatmapAggregatesRfcResponse.DayDirectory?.LastOrDefault()
                    ?.LastRecDy;
                break;
            case DateRangeType.WEEK:
                componentName = heatmapAggregatesRfcResponse.WeekDirectory?.LastOrDefault()
                    ?.Component;
                periodStart = heatmapAggregatesRfcResponse.WeekDirectory?.LastOrDefault()
                    ?.FirstRecDy;
                periodEnd = heatmapAggregatesRfcResponse.WeekDirectory?.LastOrDefault()
                    ?.LastRecDy;
                break;
            case DateRangeType.MONTH:
                componentName = heatmapAggregatesRfcResponse.MonthDirectory?.LastOrDefault()
                    ?.Component;
                periodStart = heatmapAggregatesRfcResponse.MonthDirectory?.LastOrDefault()
                    ?.FirstRecDy;
                periodEnd = heatmapAggregatesRfcResponse.MonthDirectory?.LastOrDefault()
                    ?.LastRecDy;
                break;
        }

        var startTime = SapDateTimeHelper.ParseSapDateString(periodStart);

        if (!isSuccess)
        {
            throw new RfcException($"Couldn't convert date {periodStart} to DateTime.");
        }

        if (string.IsNullOrEmpty(componentName))
        {
            throw new RfcException("Couldn't fetch component name.");
        }

        // User, Exes, Time, Comp and Intense are converted to strings with the shared SAP format
        // provider. PeriodStrt is the parsed start re-formatted by GetSapPeriodStart.
        var inputParameter = new HeatmapRfcRequestParameters
        {
            Component = componentName,
            PeriodType = GetSapPeriodType(rangeType),
            PeriodStrt = GetSapPeriodStart(startTime),
            User = heatmapSapRfcRequestDto.User.ToString(SapDateTimeHelper.Provider),
            Exes = heatmapSapRfcRequestDto.Exes.ToString(SapDateTimeHelper.Provider),
            Time = heatmapSapRfcRequestDto.Time.ToString(SapDateTimeHelper.Provider),
            Comp = heatmapSapRfcRequestDto.Comp.ToString(SapDateTimeHelper.Provider),
            Intense = heatmapSapRfcRequestDto.Intense.ToString(SapDateTimeHelper.Provider)
        };

        // Only the RFC call is retried. The response variable holds whatever the completing
        // attempt assigned.
        await Retry.IfThrowsAsync(
            action: async () =>
            {
                response = await sapClient.ExecuteRfcAsync<HeatmapRfcRequestParameters, GetHeatmapRfcOutputParameter>(
                    "/UIPATH/GET_D_W_M_AGGR_RFC", 
                    inputParameter);
            },
            logger: _logger);

        // These values come from the aggregates input, not from SAP's reply. They tell the caller
        // which range and period the data covers.
        response.RangeType = rangeType;
        response.StartPeriod = periodStart;
        response.EndPeriod = periodEnd;

        return response;
    }
    
    public async Task<SapTransportDetailsRfcOutputParameter> GetTransportDetailsAsync(
        HeatmapSapRfcRequestDto heatmapSapRfcRequestDto, 
        SapTransportDetailsQueryRequestDto sapTransportDetailsQueryRequestDto)
    {
        var sapClient = CreateSapClient(heatmapSapRfcRequestDto);
        var response = new SapTransportDetailsRfcOutputParameter();

        // Both query dates go through GetSapPeriodStart, so the end date uses the same format as
        // the start.
        var inputParameter = new SapTransportDetailsRfcRequestParameters
        {
            StartDate = GetSapPeriodStart(sapTransportDetailsQueryRequestDto.FromDate),
            EndDate = GetSapPeriodStart(sapTransportDetailsQueryRequestDto.ToDate)
        };

        await Retry.IfThrowsAsync(
            action: async () =>
            {
                response = await sapClient.ExecuteRfcAsync<SapTransportDetailsRfcRequestParameters, SapTransportDetailsRfcOutputParameter>(
                    "/UIPATH/TRANS_ANALYZED_YES_NO", 
                    inputParameter);
            },
            logger: _logger);

        return response;
    }
    
    public async Task<SapAnalyseTransportRfcOutputParameter> AnalyseTransportsAsync(HeatmapSapRfcRequestDto heatmapSapRfcRequestDto,
        IEnumerable<string> transports)
    {
        var sapClient = CreateSapClient(heatmapSapRfcRequestDto);
        var response = new SapAnalyseTransportRfcOutputParameter();

        var tableFieldArr = new List<TransportNumbersRequestTable>();

        // Builds one table row per transport number, in input order. An empty sequence sends an
        // empty table.
        transports.ToList().ForEach(
            transport => tableFieldArr.Add(
                new TransportNumbersRequestTable
                {
                    TransportNumber = transport
                }
            )
        );

        var inputParameter = new SapAnalyseTransportRfcRequestParameters
        {
            TransportNumbers = tableFieldArr.ToArray(),
            SendImpactedUsers = " "
        };

        await Retry.IfThrowsAsync(
            action: async () =>
            {
                response = await sapClient.ExecuteRfcAsync<SapAnalyseTransportRfcRequestParameters, SapAnalyseTransportRfcOutputParameter>(
                    "/UIPATH/GET_TRANSPORT_ANALYSIS", 
                    inputParameter);
            },
            logger: _logger);

        return response;
    }

    /// <summary>
    /// Formats a date using SapDateTimeHelper's date format and provider. It is used for the
    /// heatmap period start and for both transport query dates.
    /// </summary>
    private static string GetSapPeriodStart(DateTime startTime) => startTime.ToString(SapDateTimeHelper.DateFormat, SapDateTimeHelper.Provider);

    /// <summary>
    /// Maps the range to SAP's one-letter period code. For example, WEEK gives "W", and a value
    /// outside the three cases gives the empty string.
    /// </summary>
    private static string GetSapPeriodType(DateRangeType rangeType)
    {
        var sapPeriodType = string.Empty;

        switch (rangeType)
        {
            case DateRangeType.DAY:
                sapPeriodType = "D";
                break;
            case DateRangeType.WEEK:
                sapPeriodType = "W";
                break;
            case DateRangeType.MONTH:
                sapPeriodType = "M";
                break;
        }

        return sapPeriodType;
    }
    
    private IRfcClient CreateSapClient(HeatmapSapRfcRequestDto heatmapSapRfcRequestDto)
    {
        // The connection name is the request object's hash code, so DTOs that hash equally get the
        // same name. Language, pool sizes, idle timeout and trace level are fixed here and not
        // taken from the request.
        var connectionString = $"Name={heatmapSapRfcRequestDto.GetHashCode()};" +
                               $"User={heatmapSapRfcRequestDto.Username};" +
                               $"Password={heatmapSapRfcRequestDto.Password};" +
                               $"Client={heatmapSapRfcRequestDto.Client};" +
                               $"SystemId={heatmapSapRfcRequestDto.SystemName};" +
                               $"Language={"EN"};" +
                               $"AppServerHost={heatmapSapRfcRequestDto.IPAddress};" +
                               $"SystemNumber={heatmapSapRfcRequestDto.SystemNumber};" +
                               $"MaxPoolSize={"100"};" +
                               $"PoolSize={"50"};" +
                               $"IdleTimeout={"60"};" +
                               $"Trace={"0"};";

        // The client is taken from the container and then bound to this connection string, so its
        // lifetime follows its container registration.
        var client = _serviceProvider.GetRequiredService<IRfcClient>();
        client.UseServer(connectionString);
        return client;
    }
}
