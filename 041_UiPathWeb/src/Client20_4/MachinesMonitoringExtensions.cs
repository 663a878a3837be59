using Microsoft.Rest;
using UiPath.Web.Client20_4.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Web.Client20_4
{
    /// <summary>
    /// Extension methods for MachinesMonitoring.
    /// </summary>
    public static class MachinesMonitoringExtensions
    {
            /// <summary>
            /// Retrieves machines health state
            /// </summary>
            /// <remarks>
            /// Retrieves machines health state
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filters'>
            /// The query filters
            /// </param>
            public static HealthStateDataMachineHealthStateData GetMachinesHealthState(this IMachinesMonitoring operations, MachinesMonitoringFilters filters, long? xUIPATHOrganizationUnitId = default(long?))
            {
                // Blocks the calling thread until the asynchronous call completes.
                // GetAwaiter().GetResult() rethrows the original exception rather than wrapping it
                // in an AggregateException, so callers catch the same error types as with the
                // async form.
                return operations.GetMachinesHealthStateAsync(filters, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Retrieves machines health state
            /// </summary>
            /// <remarks>
            /// Retrieves machines health state
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filters'>
            /// The query filters
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<HealthStateDataMachineHealthStateData> GetMachinesHealthStateAsync(this IMachinesMonitoring operations, MachinesMonitoringFilters filters, long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // ConfigureAwait(false) resumes without the captured synchronization context. The
                // blocking wrapper above relies on this to avoid deadlocking on a UI or ASP.NET
                // thread. Null is passed for custom headers, so only the organization unit header
                // is sent.
                using (var _result = await operations.GetMachinesHealthStateWithHttpMessagesAsync(filters, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The body is read before the using block disposes the HTTP response. The
                    // already deserialized object stays valid after disposal, so only the model is
                    // handed back.
                    return _result.Body;
                }
            }
    }
}
