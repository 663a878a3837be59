/*
 * Runs each business event definition's SQL queries for one day and turns the returned rows into
 * business telemetry events. GatherMetricsAsync builds the SQL parameters once and passes them to
 * every query. A definition with an AggregatedBy column yields one event per distinct value of
 * that column, while any other definition merges all its query rows into a single event. Rows are
 * merged by key, so a later row or query overwrites an earlier value with the same name. Each
 * event goes to the business telemetry sink, with the day stamped in when it carries metrics.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;

namespace UiPath.TestManagementHub.WebAPI.Telemetry.BusinessTelemetry;

internal sealed class BusinessMetricsGatherer : IBusinessMetricsGatherer
{
    private readonly ITmhBusinessTelemetry _telemetry;
    private readonly ITelemetrySqlCommandExecutor _commandExecutor;
    private readonly IBusinessEventDefinitions _businessEventDefinitions;
    private readonly ILogger<IBusinessMetricsGatherer> _logger;
    public BusinessMetricsGatherer(ITmhBusinessTelemetry telemetry, ITelemetrySqlCommandExecutor commandExecutor, IBusinessEventDefinitions businessEventDefinitions, ILogger<IBusinessMetricsGatherer> logger)
    {
        _telemetry = telemetry;
        _commandExecutor = commandExecutor;
        _businessEventDefinitions = businessEventDefinitions;
        _logger = logger;
    }

    public async Task GatherMetricsAsync(DateTime dayOfMetrics)
    {
        var sqlParams = _businessEventDefinitions.GetSqlParameters(dayOfMetrics);
        // A failure in one definition is logged and the loop moves on, so the remaining
        // definitions are still reported for that day.
        foreach (var def in _businessEventDefinitions.Definitions)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(def.AggregatedBy))
                {
                    await TrackAggregatedEventAsync(def, sqlParams, dayOfMetrics);
                    continue;
                }
                await TrackEventAsync(def, sqlParams, dayOfMetrics);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"Error executing query for Business Telemetry {def.EventName}:");
            }
        }
    }

    /// <summary>
    /// Example with AggregatedBy "TenantId": one query returns rows {TenantId=A, Runs.Count=3} and
    /// {TenantId=B, Runs.Count=5}, and another returns {TenantId=A, Failed=2}. This gives two
    /// events: A with Runs.Count 3 and Failed 2, and B with Runs.Count 5. When no row has the
    /// column, no event is sent.
    /// </summary>
    private async Task TrackAggregatedEventAsync(BusinessEventDefinition def, IDictionary<string, object> sqlParams, DateTime dayOfMetrics)
    {
        var aggregatedTelemetryData = new Dictionary<string, TelemetryEventData>();
        foreach (var query in def.Queries)
        {
            var results = await _commandExecutor.Execute<List<TelemetryEventData>>(query, sqlParams);
            // results may be null, which ProcessAggregatedQueryOutput treats as no rows.
            ProcessAggregatedQueryOutput(def.AggregatedBy!, results, aggregatedTelemetryData);
        }
        if (aggregatedTelemetryData.Count > 0)
        {
            foreach (var telemetryEventData in aggregatedTelemetryData.Select(telemetryEventData => telemetryEventData.Value))
            {
                SendTelemetryEvent(def.EventName, telemetryEventData.CustomDimensions, telemetryEventData.CustomMetrics, dayOfMetrics);
            }
        }
    }

    /// <summary>
    /// An event is sent even when the queries return no rows; it then carries no dimensions or
    /// metrics and therefore no MetricsDate.
    /// </summary>
    private async Task TrackEventAsync(BusinessEventDefinition def, IDictionary<string, object> sqlParams, DateTime dayOfMetrics)
    {
        var telemetryData = new TelemetryEventData();
        foreach (var query in def.Queries)
        {
            var results = await _commandExecutor.Execute<List<TelemetryEventData>>(query, sqlParams);
            ProcessQueryOutput(results, telemetryData);
        }
        SendTelemetryEvent(def.EventName, telemetryData.CustomDimensions, telemetryData.CustomMetrics, dayOfMetrics);
    }

    private void ProcessAggregatedQueryOutput(string aggregatedBy, List<TelemetryEventData> results,
        Dictionary<string, TelemetryEventData> tenantSensitiveTelemetryData)
    {
        results?.ForEach(result =>
        {
            // Rows without the aggregation column are dropped. The column's value stays among the
            // copied dimensions, so each event names its group.
            if (result.CustomDimensions.ContainsKey(aggregatedBy))
            {
                var tenant = result.CustomDimensions[aggregatedBy];
                // The indexer on the next line needs the group's entry to exist.
                tenantSensitiveTelemetryData.EnsureDefaultEntryInDictionary(tenant);
                SetTelemetryEventData(result, tenantSensitiveTelemetryData[tenant].CustomDimensions, tenantSensitiveTelemetryData[tenant].CustomMetrics);
            }
        });
    }

    private void ProcessQueryOutput(List<TelemetryEventData> results, TelemetryEventData telemetryData)
    {
        results?.ForEach(result => SetTelemetryEventData(result, telemetryData.CustomDimensions, telemetryData.CustomMetrics));
    }

    private void SendTelemetryEvent(string eventName, Dictionary<string, string> customDimensions, Dictionary<string, double> metrics, DateTime dayOfMetrics)
    {
        var businessEvent = new BusinessEvent(eventName);
        businessEvent.AddProperties(customDimensions);
        // MetricsDate is written after the query dimensions, so it replaces any dimension of the
        // same name; "u" gives the universal sortable form ending in Z.
        if (metrics?.Any() == true)
        {
            businessEvent.AddMetrics(metrics);
            businessEvent.Properties["MetricsDate"] = dayOfMetrics.ToString("u");
        }
        _telemetry.TrackBusinessEvent(businessEvent);
    }

    private void SetTelemetryEventData(TelemetryEventData result, Dictionary<string, string> customDimensions, Dictionary<string, double> customMetrics)
    {
        // Assigning by key rather than Add lets later rows overwrite earlier ones instead of
        // throwing on duplicate names.
        result.CustomDimensions.Keys.ForEach(key => { customDimensions[key] = result.CustomDimensions[key]; });
        result.CustomMetrics.Keys.ForEach(key => { customMetrics[key] = result.CustomMetrics[key]; });
    }
}
