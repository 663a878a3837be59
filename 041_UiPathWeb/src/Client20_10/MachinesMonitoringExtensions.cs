namespace UiPath.Web.Client20_10
{
    using Models;
    using Microsoft.Rest;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Extension methods for MachinesMonitoring.
    /// </summary>
    public static class MachinesMonitoringExtensions
    {
            /// <summary>
            /// Gets the Robot Health State aggregated per Machines
            /// </summary>
            /// <remarks>
            /// The Machine Health State can be:
            /// Healthy - 2 days or less since last ping
            /// Sick - Between 2 and 5 days since last ping
            /// Unhealthy - 5 days or more since last ping
            /// NotApplicable - Robot is of type Developer
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='body'>
            /// Query filters
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// The identifier of the Organization Unit for organization unit based
            /// resources
            /// <para>
            /// Default: 1
            /// </para>
            /// </param>
        public static HealthStateDataOfMachineHealthStateData GetMachinesHealthState(this IMachinesMonitoring operations, MachinesMonitoringFilters body = default(MachinesMonitoringFilters), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // Blocks the calling thread until the awaitable form finishes. Because that form
                // uses ConfigureAwait(false), its continuation does not need the caller's
                // synchronization context, so waiting here does not deadlock on that context.
                // Exceptions surface unwrapped through GetResult rather than as an
                // AggregateException.
                return operations.GetMachinesHealthStateAsync(body, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Gets the Robot Health State aggregated per Machines
            /// </summary>
            /// <remarks>
            /// The Machine Health State can be:
            /// Healthy - 2 days or less since last ping
            /// Sick - Between 2 and 5 days since last ping
            /// Unhealthy - 5 days or more since last ping
            /// NotApplicable - Robot is of type Developer
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='body'>
            /// Query filters
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// The identifier of the Organization Unit for organization unit based
            /// resources
            /// <para>
            /// Default: 1
            /// </para>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<HealthStateDataOfMachineHealthStateData> GetMachinesHealthStateAsync(this IMachinesMonitoring operations, MachinesMonitoringFilters body = default(MachinesMonitoringFilters), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // Passing null for the custom headers means no extra request headers are sent; a
                // null body or organization unit id is forwarded as is, leaving the defaults to
                // the server.
                using (var _result = await operations.GetMachinesHealthStateWithHttpMessagesAsync(body, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Only the deserialized body is returned; the HTTP response wrapper is
                    // disposed when the using block exits, so status code and headers are not
                    // available to callers of this method.
                    return _result.Body;
                }
            }

    }
}
