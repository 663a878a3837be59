/*
 * Implements ITelemetryProvider on the New Relic agent API. Operations are routed by
 * TelemetryScope: NewOperation runs inside a [Transaction] method and any other scope runs inside
 * a [Trace] method. Each names its transaction or span before invoking the work. Events, metrics
 * and exceptions go straight to the agent's static calls, and flushing is not supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NewRelic.Api.Agent;
using UiPath.Platform.Telemetry.Abstractions;

namespace UiPath.Platform.Telemetry.NewRelic;

public class NewRelicProvider : ITelemetryProvider
{
    public void TrackOperation(OperationOptions operationOptions, Action operation)
    {
        if (operationOptions.TelemetryScope == TelemetryOperationScope.NewOperation)
        {
            StartNewOperation(operationOptions, operation);
            return;
        }

        StartNestedOperation(operationOptions, operation);
    }

    public async Task<T> TrackOperationAsync<T>(OperationOptions operationOptions, Func<Task<T>> operation)
    {
        if (operationOptions.TelemetryScope == TelemetryOperationScope.NewOperation)
        {
            return await StartNewOperationAsync(operationOptions, operation);
        }

        return await StartNestedOperationAsync(operationOptions, operation);
    }

    public async Task TrackOperationAsync(OperationOptions operationOptions, Func<Task> operation)
    {
        // Wraps the untyped operation in one that returns a dummy 0 so it follows the generic
        // path. The 0 is discarded.
        await TrackOperationAsync(operationOptions, async () =>
        {
            await operation();

            return 0;
        });
    }

    public void TrackEvent(string name, IDictionary<string, string> properties, IDictionary<string, double> metrics)
    {
        // Merges properties and metrics into one object-valued attribute sequence. Both
        // dictionaries must be non-null, since Select throws on a null source.
        var attributes = properties.Select(kv => new KeyValuePair<string, object>(kv.Key, kv.Value))
            .Concat(metrics.Select(kv => new KeyValuePair<string, object>(kv.Key, kv.Value)));

        global::NewRelic.Api.Agent.NewRelic.RecordCustomEvent(name, attributes);
    }

    public void TrackMetric(string name, double value, IDictionary<string, string> properties = null)
    {
        // The agent takes a float, so the double is narrowed: 0.1 is recorded as roughly
        // 0.100000001.
        global::NewRelic.Api.Agent.NewRelic.RecordMetric(name, (float)value);
    }

    public void TrackException(Exception exception, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null)
    {
        global::NewRelic.Api.Agent.NewRelic.NoticeError(exception);
    }

    public void Flush()
    {
        // Both flush methods throw NotSupportedException, so callers cannot flush through this
        // provider.
        throw new NotSupportedException();
    }

    public Task<bool> FlushAsync(CancellationToken cancellationToken)
    {
        throw new NotSupportedException();
    }

    private static void SetSpanProperties(OperationOptions operationOptions)
    {
        // Callers may set OperationActivity or OperationName but not both. The activity's name
        // wins when present, and the result is stored as the span's Name attribute.
        if (operationOptions.OperationActivity != null && operationOptions.OperationName != null)
        {
            throw new InvalidOperationException("The OperationName and OperationActivity cannot be set at the same time.");
        }

        global::NewRelic.Api.Agent.NewRelic.GetAgent().CurrentSpan.AddCustomAttribute("Name", operationOptions.OperationActivity?.OperationName ?? operationOptions.OperationName);
    }

    private static void SetTransactionProperties(OperationOptions operationOptions)
    {
        if (operationOptions.OperationActivity != null && operationOptions.OperationName != null)
        {
            throw new InvalidOperationException("The OperationName and OperationActivity cannot be set at the same time.");
        }

        var transactionName = operationOptions.OperationActivity?.OperationName ?? operationOptions.OperationName;

        // Renames the transaction under the Other category and also records the same value as a
        // Name attribute.
        global::NewRelic.Api.Agent.NewRelic.SetTransactionName("Other", transactionName);
        global::NewRelic.Api.Agent.NewRelic.GetAgent().CurrentTransaction.AddCustomAttribute("Name", transactionName);
    }

    /// <summary>
    /// With [Trace] the agent records this call as a span. Setting properties inside the method
    /// lets CurrentSpan refer to that span rather than to its parent.
    /// </summary>
    [Trace]
    private void StartNestedOperation(OperationOptions operationOptions, Action operation)
    {
        SetSpanProperties(operationOptions);

        operation();
    }

    [Trace]
    private async Task<T> StartNestedOperationAsync<T>(OperationOptions operationOptions, Func<Task<T>> operation)
    {
        SetSpanProperties(operationOptions);

        return await operation();
    }

    /// <summary>
    /// With [Transaction] the agent opens a transaction for this call, so the renaming hits that
    /// transaction and not an outer one.
    /// </summary>
    [Transaction]
    private void StartNewOperation(OperationOptions operationOptions, Action operation)
    {
        SetTransactionProperties(operationOptions);

        operation();
    }

    [Transaction]
    private async Task<T> StartNewOperationAsync<T>(OperationOptions operationOptions, Func<Task<T>> operation)
    {
        SetTransactionProperties(operationOptions);

        return await operation();
    }
}
