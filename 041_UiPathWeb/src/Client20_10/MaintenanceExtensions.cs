namespace UiPath.Web.Client20_10
{
    using Microsoft.Rest;
    using Models;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Extension methods for Maintenance.
    /// </summary>
    public static class MaintenanceExtensions
    {
            /// <summary>
            /// Stops the maintenance actions and closes the maintenance window
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='tenantId'>
            /// </param>
        public static void End(this IMaintenance operations, int? tenantId = default(int?))
            {
                // Blocking wrapper over EndAsync; any HttpOperationException or
                // SerializationException from the request is rethrown directly to the caller.
                operations.EndAsync(tenantId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Stops the maintenance actions and closes the maintenance window
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='tenantId'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            /// <exception cref="HttpOperationException">
            /// Thrown when the operation returned an invalid status code
            /// </exception>
            /// <exception cref="SerializationException">
            /// Thrown when unable to deserialize the response
            /// </exception>
            public static async Task EndAsync(this IMaintenance operations, int? tenantId = default(int?), CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.EndWithHttpMessagesAsync(tenantId, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <summary>
            /// Returns the maintenance settings
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='tenantId'>
            /// The TenantId, required for SuperAdmin
            /// </param>
        public static MaintenanceSetting Get(this IMaintenance operations, int? tenantId = default(int?))
            {
                // Blocking wrapper over GetAsync; it waits synchronously for the maintenance
                // settings of the given tenant, or of the caller's own context when tenantId is
                // null.
                return operations.GetAsync(tenantId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Returns the maintenance settings
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='tenantId'>
            /// The TenantId, required for SuperAdmin
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<MaintenanceSetting> GetAsync(this IMaintenance operations, int? tenantId = default(int?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // Null custom headers are passed, so only the tenant id and cancellation token
                // shape the request. ConfigureAwait(false) keeps the continuation off the caller's
                // context, which the blocking Get relies on.
                using (var _result = await operations.GetWithHttpMessagesAsync(tenantId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The body is read before the using block disposes the response, so the
                    // returned settings object stays usable after the wrapper is gone.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Sets the maintenance window and optionally starts the maintenance
            /// actions
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='phase'>
            /// </param>
            /// <param name='force'>
            /// </param>
            /// <param name='killJobs'>
            /// </param>
            /// <param name='tenantId'>
            /// </param>
        public static void Start(this IMaintenance operations, MaintenanceState? phase = default(MaintenanceState?), bool? force = false, bool? killJobs = false, int? tenantId = default(int?))
            {
                // Blocking wrapper over StartAsync. Force and killJobs default to false rather
                // than null, so omitting them sends an explicit false; phase and tenantId default
                // to null and are forwarded unchanged.
                operations.StartAsync(phase, force, killJobs, tenantId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Sets the maintenance window and optionally starts the maintenance
            /// actions
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='phase'>
            /// </param>
            /// <param name='force'>
            /// </param>
            /// <param name='killJobs'>
            /// </param>
            /// <param name='tenantId'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            /// <exception cref="HttpOperationException">
            /// Thrown when the operation returned an invalid status code
            /// </exception>
            /// <exception cref="SerializationException">
            /// Thrown when unable to deserialize the response
            /// </exception>
            public static async Task StartAsync(this IMaintenance operations, MaintenanceState? phase = default(MaintenanceState?), bool? force = false, bool? killJobs = false, int? tenantId = default(int?), CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.StartWithHttpMessagesAsync(phase, force, killJobs, tenantId, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

    }
}
