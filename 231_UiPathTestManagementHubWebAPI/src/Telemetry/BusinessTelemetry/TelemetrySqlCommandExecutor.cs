/*
 * Runs telemetry SQL through the shared SQL command executor and, unless the caller supplies a
 * parser, turns each result row into a TelemetryEventData. Numeric columns become metrics, and
 * string and Guid columns become dimensions. NULLs are skipped, and any other column type aborts
 * the query.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;

namespace UiPath.TestManagementHub.WebAPI.Telemetry.BusinessTelemetry;

internal class TelemetrySqlCommandExecutor : ITelemetrySqlCommandExecutor
{
    private readonly ISqlCommandExecutor _sqlCommandExecutor;

    public TelemetrySqlCommandExecutor(ISqlCommandExecutor sqlCommandExecutor)
    {
        _sqlCommandExecutor = sqlCommandExecutor;
    }

    /// <summary>
    /// The parser's object is cast to T, so T must match what the parser returns, which is
    /// List&lt;TelemetryEventData&gt; for ParseRows; a mismatch throws InvalidCastException.
    /// </summary>
    public async Task<T?> Execute<T>(string sql, IDictionary<string, object> readOnlyList, Func<DbDataReader, Task<object?>>? parser = null)
    {
        var result = await _sqlCommandExecutor.ExecuteReader(sql, readOnlyList, parser ?? ParseRows);
        return (T?)result;
    }

    private static async Task<object?> ParseRows(DbDataReader rdr)
    {
        var data = new List<TelemetryEventData>();
        while (await rdr.ReadAsync())
        {
            var eventData = new TelemetryEventData();
            for (var i = 0; i < rdr.FieldCount; i++)
            {
                // A NULL column is left out of the row rather than reported as zero or empty.
                if (rdr.IsDBNull(i)) continue;
                var name = rdr.GetName(i);
                var value = rdr.GetValue(i);
                var type = rdr.GetFieldType(i);
                switch (Type.GetTypeCode(type))
                {
                    case TypeCode.Decimal:
                    case TypeCode.Byte:
                    case TypeCode.Int16:
                    case TypeCode.Int32:
                    case TypeCode.Int64:
                    case TypeCode.Single:
                    case TypeCode.Double:
                        // Every numeric type, including decimal and 64-bit integers, is reported
                        // as double, so very large values can lose precision.
                        var reportValue = Convert.ToDouble(value);
                        // don't report count=0 for the telemetry containing contextual metadata
                        if (reportValue == 0 && name.EndsWith(".Count", StringComparison.Ordinal))
                            continue;
                        // Add throws if two numeric columns share a name, which fails the whole
                        // query.
                        eventData.CustomMetrics.Add(name, reportValue);
                        break;
                    case TypeCode.Object:
                        // Guid columns report TypeCode.Object, so they are recognised by their
                        // value and stored as text, like strings.
                        if (value is Guid)
                            goto case TypeCode.String;
                        goto default;
                    case TypeCode.String:
                        eventData.CustomDimensions.Add(name, value.ToString());
                        break;
                    default:
                        // This exception stops reading, so no rows from the query are returned.
                        throw new NotSupportedException("Only numbers, strings and guids are supported as query results.");
                }
            }
            data.Add(eventData);
        }
        return data;
    }
}
