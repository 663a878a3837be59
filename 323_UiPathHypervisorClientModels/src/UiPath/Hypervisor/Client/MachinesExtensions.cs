namespace UiPath.Hypervisor.Client
{
    using Microsoft.Rest;
    using Models;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Extension methods for Machines.
    /// </summary>
    public static class MachinesExtensions
    {
            /// <summary>
            /// Invoke action DeleteByKey
            /// </summary>
            /// <remarks>
            /// Delete a machine.  Required permissions: Akuma.Machines.Delete
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='key'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task DeleteByKeyAsync(this IMachines operations, System.Guid key, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                (await operations.DeleteByKeyWithHttpMessagesAsync(key, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }
            /// <summary>
            /// Invoke action CaptureSnapshotByKey
            /// </summary>
            /// <remarks>
            /// Capture a snapshot for a specific machine.  Required permissions:
            /// Akuma.Machines.CaptureSnapshot
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='key'>
            /// </param>
            /// <param name='body'>
            /// Action parameters
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.Hypervisor.Client.Models.Snapshot> CaptureSnapshotByKeyAsync(this IMachines operations, System.Guid key, MachinesCaptureSnapshotParameters body = default(MachinesCaptureSnapshotParameters), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // The using block disposes the HTTP request and response wrappers once the result
                // is read, so no connection or stream stays held after this returns. The null
                // argument means no extra headers are sent. ConfigureAwait(false) avoids resuming
                // on the caller's synchronization context, which keeps callers that block on the
                // task from deadlocking.
                using (var _result = await operations.CaptureSnapshotByKeyWithHttpMessagesAsync(key, body, null, cancellationToken).ConfigureAwait(false))
                {
                    // Body is an already deserialized object that the result only holds. Reading
                    // it inside the using block and returning it after disposal is fine, because
                    // disposal releases the HTTP messages, not this object. Callers that need
                    // status codes or headers must call the WithHttpMessages variant instead.
                    return _result.Body;
                }
            }
            /// <summary>
            /// Invoke action GetMachineEventsByKey
            /// </summary>
            /// <remarks>
            /// Get the last events for a machine, specified by machine key.  Required
            /// permissions: Akuma.Machines.Events.Read
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='key'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.Hypervisor.Client.Models.ODataValueOfIEnumerableOfMachineEvent> GetMachineEventsByKeyAsync(this IMachines operations, System.Guid key, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // This follows the same pattern as the snapshot call: there are no custom headers,
                // the response is disposed when the block exits, and the caller's context is not
                // captured. Only the key identifies the machine, so there is no request body to
                // build.
                using (var _result = await operations.GetMachineEventsByKeyWithHttpMessagesAsync(key, null, cancellationToken).ConfigureAwait(false))
                {
                    // The events arrive wrapped in an OData value envelope. Callers get the
                    // envelope itself and must read its contents to reach the events.
                    return _result.Body;
                }
            }
            /// <summary>
            /// Invoke function PublicIpByKey
            /// </summary>
            /// <remarks>
            /// Get public IP of a machine.  Required permissions:
            /// Akuma.Machines.PublicIp.ReadById
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='key'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.Hypervisor.Client.Models.PublicIp> PublicIpByKeyAsync(this IMachines operations, System.Guid key, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // The only input is the machine key, and no custom headers are sent. The response
                // wrapper is released as soon as the body has been taken.
                using (var _result = await operations.PublicIpByKeyWithHttpMessagesAsync(key, null, cancellationToken).ConfigureAwait(false))
                {
                    // Returns the deserialized public IP model as-is. The HTTP status and headers
                    // are dropped here along with the disposed response.
                    return _result.Body;
                }
            }
            /// <summary>
            /// Invoke action ResetAdminCredByKey
            /// </summary>
            /// <remarks>
            /// Reset machine admin credentials.  Required permissions:
            /// Akuma.Machines.ResetAdminCred
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='key'>
            /// </param>
            /// <param name='body'>
            /// Action parameters
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task ResetAdminCredByKeyAsync(this IMachines operations, System.Guid key, MachinesResetAdminCredParameters body = default(MachinesResetAdminCredParameters), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                (await operations.ResetAdminCredByKeyWithHttpMessagesAsync(key, body, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }
            /// <summary>
            /// Invoke function GetRobotUnitByKey
            /// </summary>
            /// <remarks>
            /// Required permissions: Akuma.Machines.ListRobotUnitByKey
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='key'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.Hypervisor.Client.Models.MachineRobotUnitProperties> GetRobotUnitByKeyAsync(this IMachines operations, System.Guid key, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // The response is disposed on exit, no extra headers are sent, and the caller's
                // context is not captured, as in the other keyed reads of this class.
                using (var _result = await operations.GetRobotUnitByKeyWithHttpMessagesAsync(key, null, cancellationToken).ConfigureAwait(false))
                {
                    // Only the deserialized robot-unit properties leave this method. Anything
                    // carried by the HTTP response itself is lost once the using block ends.
                    return _result.Body;
                }
            }
            /// <summary>
            /// Invoke action SetRdpByKey
            /// </summary>
            /// <remarks>
            /// Start/stop RDP session for a specific machine.  Required permissions:
            /// Akuma.Machines.SetRdp
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='key'>
            /// </param>
            /// <param name='body'>
            /// Action parameters
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task SetRdpByKeyAsync(this IMachines operations, System.Guid key, MachinesSetRdpParameters body = default(MachinesSetRdpParameters), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                (await operations.SetRdpByKeyWithHttpMessagesAsync(key, body, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }
            /// <summary>
            /// Invoke action SetRobotConnectionByKey
            /// </summary>
            /// <remarks>
            /// Configure Robot agent connection.  Required permissions:
            /// Akuma.Machines.SetRobotConnection
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='key'>
            /// </param>
            /// <param name='body'>
            /// Action parameters
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task SetRobotConnectionByKeyAsync(this IMachines operations, System.Guid key, MachinesSetRobotConnectionParameters body = default(MachinesSetRobotConnectionParameters), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                (await operations.SetRobotConnectionByKeyWithHttpMessagesAsync(key, body, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }
            /// <summary>
            /// Invoke action StartByKey
            /// </summary>
            /// <remarks>
            /// Start a specific machine.  Required permissions: Akuma.Machines.Start
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='key'>
            /// </param>
            /// <param name='body'>
            /// Action parameters
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task StartByKeyAsync(this IMachines operations, System.Guid key, MachinesStartParameters body = default(MachinesStartParameters), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                (await operations.StartByKeyWithHttpMessagesAsync(key, body, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }
            /// <summary>
            /// Invoke action StopByKey
            /// </summary>
            /// <remarks>
            /// Stop a specific machine.  Required permission: Akuma.Machines.Stop
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='key'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task StopByKeyAsync(this IMachines operations, System.Guid key, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                (await operations.StopByKeyWithHttpMessagesAsync(key, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }
    }
}
