/*
 * Keeps this node's in-memory NuGet package metadata in step with other nodes. It subscribes to
 * the Packages.Added and Packages.Removed coordination channels, with IgnoreCurrentNode set, and
 * applies each message to the repository of the tenant named in the payload. Subscriptions are
 * registered at most once per process, guarded by a static flag and lock. Each handler returns
 * immediately and does the repository work on the thread pool, logging any failure.
 */
using System;
using System.Threading.Tasks;
using Castle.Core.Logging;
using UiPath.Core.Coordination;
using UiPath.Core.Extensions;
using UiPath.Core.NuGetServer;

namespace UiPath.Core.NugetServer.Events
{
    public class NugetNodeCoordinationEventsHandler : INodeCoordinationEventsHandler
    {
        private readonly INodeCoordination _nodeCoordination;
        private readonly INuGetRepositoryProvider _nuGetRepositoryProvider;
        private readonly ILogger _logger;
        /// <summary>
        /// Static, so one registration covers every instance in the process; it is never reset.
        /// </summary>
        private static bool _subscribed;
        private static readonly object SyncRoot = new object();

        public NugetNodeCoordinationEventsHandler(INodeCoordination nodeCoordination, INuGetRepositoryProvider nuGetRepositoryProvider, ILogger logger)
        {
            _nodeCoordination = nodeCoordination;
            _nuGetRepositoryProvider = nuGetRepositoryProvider;
            _logger = logger;
        }

        public void RegisterSubscriptions()
        {
            // Double-checked: the unlocked read skips the lock once the flag is set, and the
            // re-check inside the lock stops two racing callers from both subscribing.
            if (_subscribed)
            {
                return;
            }

            lock (SyncRoot)
            {
                if (_subscribed)
                {
                    return;
                }

                // The flag is set only after both Subscribe calls return, so if one throws, a
                // later call tries to subscribe again.
                _nodeCoordination.Subscribe<PackageChangeEventData>("Packages.Added", OnPackageAdded, new SubscriptionOptions() { IgnoreCurrentNode = true });
                _nodeCoordination.Subscribe<PackageChangeEventData>("Packages.Removed", OnPackageRemoved, new SubscriptionOptions() { IgnoreCurrentNode = true });

                _subscribed = true;
            }
        }

        private void OnPackageAdded(string channel, CoordinationMessage<PackageChangeEventData> message)
        {
            // Task.Run keeps the coordination callback short. Exceptions are logged rather than
            // surfaced, and an added and a removed message are not guaranteed to be applied in
            // arrival order.
            Task.Run(() =>
            {
                try
                {
                    // A null tenant id maps to tenant 0.
                    var tenantId = message.Payload.TenantId ?? 0;
                    var repository = _nuGetRepositoryProvider.GetByTenantId(tenantId);
                    repository.AddPackageMetadata(message.Payload.Package);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                }
            });
        }

        private void OnPackageRemoved(string channel, CoordinationMessage<PackageChangeEventData> message)
        {
            Task.Run(() =>
            {
                try
                {
                    var tenantId = message.Payload.TenantId ?? 0;
                    var repository = _nuGetRepositoryProvider.GetByTenantId(tenantId);
                    // Removal uses only the package id and version from the payload.
                    repository.RemovePackageMetadata(message.Payload.Package.Id, message.Payload.Package.Version);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                }
            });
        }
    }
}
