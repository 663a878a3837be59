/*
 * Contract that runs SQL with named parameters and returns a T, optionally passing the data reader
 * to an async parser that yields an object.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.TestManagementHub.WebAPI.Telemetry.BusinessTelemetry
{
    public interface ITelemetrySqlCommandExecutor
    {
        Task<T> Execute<T>(string sql, IDictionary<string, object> readOnlyList, Func<System.Data.Common.DbDataReader, Task<object>>? parser = null);
    }
}
