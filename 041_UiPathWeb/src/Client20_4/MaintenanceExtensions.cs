using Microsoft.Rest;
using UiPath.Web.Client20_4.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Web.Client20_4
{
    /// <summary>
    /// Extension methods for Maintenance.
    /// </summary>
    public static class MaintenanceExtensions
    {
            /// <summary>
            /// Gets maintenance settings
            /// </summary>
            /// <remarks>
            /// Gets maintenance settings
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static MaintenanceSetting Get(this IMaintenance operations, int? tenantId = default(int?))
            {
                // Blocks until GetAsync finishes and surfaces its exception unwrapped. Leaving
                // tenantId null passes no explicit tenant to the server call.
                return operations.GetAsync(tenantId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Gets maintenance settings
            /// </summary>
            /// <remarks>
            /// Gets maintenance settings
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<MaintenanceSetting> GetAsync(this IMaintenance operations, int? tenantId = default(int?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The response wrapper is disposed once the body is taken. ConfigureAwait(false)
                // keeps the blocking Get from deadlocking under a synchronization context.
                using (var _result = await operations.GetWithHttpMessagesAsync(tenantId, null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }

            /// <summary>
            /// Starts a maintenance period
            /// </summary>
            /// <remarks>
            /// Starts a maintenance period. This will suspend all
            /// SchedulesController and JobsController cyclic jobs execution and V2
            /// folder robots until the next maintenance phase is started or the maintenance
            /// is ended
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='phase'>
            /// The maintenance phase that we are starting
            /// </param>
            /// <param name='force'>
            /// Flag denoting if the maintenance should be started
            /// after waiting 10 minutes
            /// </param>
            /// <param name='killJobs'>
            /// Flag denoting we should kill jobs when starting the
            /// maintenance
            /// </param>
            public static void Start(this IMaintenance operations, string phase, bool? force = default(bool?), bool? killJobs = default(bool?), int? tenantId = default(int?))
            {
                // Synchronous form of StartAsync that returns nothing. A failed or cancelled
                // request surfaces as the exception thrown by the underlying call, so callers must
                // catch it rather than check a result.
                operations.StartAsync(phase, force, killJobs, tenantId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Starts a maintenance period
            /// </summary>
            /// <remarks>
            /// Starts a maintenance period. This will suspend all
            /// SchedulesController and JobsController cyclic jobs execution and V2
            /// folder robots until the next maintenance phase is started or the maintenance
            /// is ended
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='phase'>
            /// The maintenance phase that we are starting
            /// </param>
            /// <param name='force'>
            /// Flag denoting if the maintenance should be started
            /// after waiting 10 minutes
            /// </param>
            /// <param name='killJobs'>
            /// Flag denoting we should kill jobs when starting the
            /// maintenance
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task StartAsync(this IMaintenance operations, string phase, bool? force = default(bool?), bool? killJobs = default(bool?), int? tenantId = default(int?), CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.StartWithHttpMessagesAsync(phase, force, killJobs, tenantId, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <summary>
            /// Ends a maintenance period
            /// </summary>
            /// <remarks>
            /// Ends the current maintenance period. This will trigger a
            /// new update check on all connected robots and will revert the
            /// SchedulesController and JobsController cyclic job execution to normal
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static void End(this IMaintenance operations, int? tenantId = default(int?))
            {
                // Synchronous form of EndAsync. As with Start, success is signalled only by the
                // absence of an exception, because the response carries no body that is returned.
                operations.EndAsync(tenantId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Ends a maintenance period
            /// </summary>
            /// <remarks>
            /// Ends the current maintenance period. This will trigger a
            /// new update check on all connected robots and will revert the
            /// SchedulesController and JobsController cyclic job execution to normal
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task EndAsync(this IMaintenance operations, int? tenantId = default(int?), CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.EndWithHttpMessagesAsync(tenantId, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }
    }
}
