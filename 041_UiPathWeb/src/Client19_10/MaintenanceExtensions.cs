using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Rest;
using UiPath.Web.Client19_10;
using UiPath.Web.Client19_10.Models;

namespace UiPath.Web.Client19_10
{
    /// <summary>
    /// Extension methods for Maintenance.
    /// </summary>
    public static class MaintenanceExtensions
    {
            /// <summary>
            /// Method to obtain current maintenance settings.
            /// </summary>
            /// <em>Operation is disabled for preview features (environments).</em>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static MaintenanceSetting Get(this IMaintenance operations)
            {
                // Blocks the calling thread until the asynchronous call completes.
                // GetAwaiter().GetResult() rethrows the original exception rather than wrapping it
                // in an AggregateException. The awaited call uses ConfigureAwait(false), so it
                // does not need to resume on the caller's synchronization context.
                return operations.GetAsync().GetAwaiter().GetResult();
            }

            /// <summary>
            /// Method to obtain current maintenance settings.
            /// </summary>
            /// <em>Operation is disabled for preview features (environments).</em>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<MaintenanceSetting> GetAsync(this IMaintenance operations, CancellationToken cancellationToken = default(CancellationToken))
            {
                // The response wrapper is disposed when this block exits, so only the deserialized
                // Body is returned; the underlying HTTP request and response are not kept alive
                // for the caller. Null is passed for custom headers, so no extra headers are
                // added.
                using (var _result = await operations.GetWithHttpMessagesAsync(null, cancellationToken).ConfigureAwait(false))
                {
                    // Body may be null if the server returns no content; it is passed back to the
                    // caller without any check.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Method to start maintenance.
            /// </summary>
            /// <em>Operation is disabled for preview features (environments).</em>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='phase'>
            /// Maintenance phase. Possible values include: 'Prepare', 'Cancel',
            /// 'Finish'
            /// </param>
            /// <param name='force'>
            /// If set to true, it will skip checking if any process of the active
            /// queue change is being triggered.
            /// </param>
            /// <param name='killJobs'>
            /// If set to true, it will stop any active job on the Orchestrator.
            /// </param>
            public static void Start(this IMaintenance operations, string phase, System.Nullable<bool> force = default(System.Nullable<bool>), System.Nullable<bool> killJobs = default(System.Nullable<bool>))
            {
                // A blocking wrapper that passes force and killJobs through unchanged, so leaving
                // either one null keeps the same meaning as in the asynchronous form. Failures
                // surface as the original exception.
                operations.StartAsync(phase, force, killJobs).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Method to start maintenance.
            /// </summary>
            /// <em>Operation is disabled for preview features (environments).</em>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='phase'>
            /// Maintenance phase. Possible values include: 'Prepare', 'Cancel',
            /// 'Finish'
            /// </param>
            /// <param name='force'>
            /// If set to true, it will skip checking if any process of the active
            /// queue change is being triggered.
            /// </param>
            /// <param name='killJobs'>
            /// If set to true, it will stop any active job on the Orchestrator.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task StartAsync(this IMaintenance operations, string phase, System.Nullable<bool> force = default(System.Nullable<bool>), System.Nullable<bool> killJobs = default(System.Nullable<bool>), CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.StartWithHttpMessagesAsync(phase, force, killJobs, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <summary>
            /// Method to finish maintenance.
            /// </summary>
            /// <em>Operation is disabled for preview features (environments).</em>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static void End(this IMaintenance operations)
            {
                // A blocking wrapper over EndAsync with no cancellation token, so the call cannot
                // be cancelled from here and waits until the request finishes or fails.
                operations.EndAsync().GetAwaiter().GetResult();
            }

            /// <summary>
            /// Method to finish maintenance.
            /// </summary>
            /// <em>Operation is disabled for preview features (environments).</em>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task EndAsync(this IMaintenance operations, CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.EndWithHttpMessagesAsync(null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

    }
}
