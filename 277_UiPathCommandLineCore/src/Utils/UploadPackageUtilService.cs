/*
 * Waits on Orchestrator after a package upload by polling it through injected clients. One method
 * repeatedly reads background-task counts for the package-publish queue under a correlation id,
 * and throws if any task faulted or timed out. The other repeatedly looks up a package version in
 * the feed, either the tenant feed or the folder's feed, until it appears or a time budget runs
 * out. Both sleep between polls with Task.Delay and log progress through the business trace
 * source.
 */
namespace UiPath.CommandLine.Core.Utils
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Extensions;
    using Exceptions;
    using UiPath.CommandLine.Core.Exceptions;
    using Models;
    using Properties;
    using TraceSources;
    using Orchestrator.Web.ClientV3;
    using Clients;
    using Contracts;

    /// <inheritdoc cref="IUploadPackageUtilService" />
    public class UploadPackageUtilService : IUploadPackageUtilService
    {
        #region Local Members

        private readonly IBackgroundTaskClient _backgroundTaskClient;

        /// <summary>
        /// Supplies the destination type and folder id that decide which feed is searched.
        /// </summary>
        private readonly IOrchestratorConnectionData _orchestratorConnectionData;

        private readonly IPackageFeedsClient _packageFeedsClient;

        private readonly IProcessesClient _processesClient;

        private readonly ILibrariesClient _librariesClient;

        private readonly BusinessTraceSource _businessTraceSource;

        /// <summary>
        /// Multiplier from seconds to milliseconds, used for the polling interval and for both
        /// arguments of WaitForItemAvailabilityInFeed.
        /// </summary>
        private static readonly int CONVERT_TO_MILLISECONDS = 1000;

        /// <summary>
        /// 5 s between background-task count queries.
        /// </summary>
        private static readonly int BACKGROUNDTASK_QUEUE_POLLING_INTERVAL = CONVERT_TO_MILLISECONDS * 5;

        #endregion

        #region Constructor

        public UploadPackageUtilService(
            IBackgroundTaskClient backgroundTaskClient,
            IOrchestratorConnectionData orchestratorConnectionData,
            IPackageFeedsClient packageFeedsClient,
            IProcessesClient processesClient,
            ILibrariesClient librariesClient,
            BusinessTraceSource businessTraceSource)
        {
            _backgroundTaskClient = backgroundTaskClient;
            _orchestratorConnectionData = orchestratorConnectionData;
            _packageFeedsClient = packageFeedsClient;
            _processesClient = processesClient;
            _librariesClient = librariesClient;
            _businessTraceSource = businessTraceSource;
        }

        #endregion

        #region PublicMethods

        /// <inheritdoc/>
        public async Task WaitForBackgroundTasksToBeDone(Guid correlationId)
        {
            var queueName = BackgroundTaskQueueName.PackagePublish;

            var count = (await _backgroundTaskClient.GetTaskCountByCorrelationIdAsync(queueName, correlationId)).Body;

            // Keeps polling while some task is still in progress and none has faulted or timed
            // out. The first fault or timeout ends the wait at once, even if other tasks are still
            // running.
            while (IsAnyTaskRunningWaitingAcquiredOrReady(count) && !IsAnyTaskFaultedOrTimedOut(count))
            {
                _businessTraceSource.TraceInformation(
                    UiPath_Extensions_CommandLine_Core.BackgroundTaskExecutionInProgress,
                    correlationId, queueName.ToString());

                await Task.Delay(BACKGROUNDTASK_QUEUE_POLLING_INTERVAL);
                count = (await _backgroundTaskClient.GetTaskCountByCorrelationIdAsync(queueName, correlationId)).Body;
            }

            // Reached either when nothing is in progress or when a failure was seen, so this check
            // tells success from failure.
            if (IsAnyTaskFaultedOrTimedOut(count))
            {
                throw new CommandException(string.Format(UiPath_Extensions_CommandLine_Core.BackgroundTaskExecutionFailure,
                    count.FaultedCount, count.TimeoutCount, correlationId));
            }
        }

        /// <inheritdoc/>
        public async Task<bool> WaitForItemAvailabilityInFeed(string packageId, PackageType packageType, string packageVersion, int pollUptill = 120, int pollInterval = 10)
        {
            Guid? feedId = null;
            // A tenant destination leaves feedId null. Any other destination looks up the feed of
            // the connected folder.
            if (await _orchestratorConnectionData.DestinationType() != OrchestratorDestination.Tenant)
            {
                var folderId = await _orchestratorConnectionData.FolderId();
                var response = await _packageFeedsClient.GetFolderFeedAsync(folderId);
                feedId = response.Body;
            }

            // Both arguments are in seconds. With the defaults, the budget is 120000 ms and each
            // step is 10000 ms.
            pollUptill = CONVERT_TO_MILLISECONDS * pollUptill;
            pollInterval = CONVERT_TO_MILLISECONDS * pollInterval;

            var currTime = 0;

            // The check is inclusive, so the defaults give lookups at 0, 10000, …, 120000 ms: 13
            // attempts with a delay after each one. A miss ends with currTime at 130000 in the
            // failure trace.
            while (currTime <= pollUptill)
            {
                _businessTraceSource.TraceInformation(UiPath_Extensions_CommandLine_Core.UploadToFeedInProgress, packageId.WrapPii(),
                    packageVersion, currTime, feedId);

                switch (packageType)
                {
                    // Process and Tests packages are both looked up as process versions in the
                    // chosen feed.
                    case PackageType.Process:
                    case PackageType.Tests:
                        var processInFeed = await _processesClient.GetProcessVersionsAsync(
                                id: packageId,
                                feedId: feedId,
                                filter: $"Version eq '{packageVersion}'");

                        // Any returned entry matching the OData version filter counts as
                        // available.
                        if (processInFeed.Body.Value.FirstOrDefault() != null)
                        {
                            _businessTraceSource.TraceInformation(UiPath_Extensions_CommandLine_Core.UploadToFeedSuccessful, packageId.WrapPii(),
                                packageVersion, currTime, feedId);

                            return true;
                        }

                        break;

                    case PackageType.Library:
                        // The library query takes no feed id, so feedId only affects processes and
                        // tests.
                        var libraryInFeed = await _librariesClient.GetVersionsAsync(
                                id: packageId,
                                filter: $"Version eq '{packageVersion}'");

                        if (libraryInFeed.Body.Value.FirstOrDefault() != null)
                        {
                            _businessTraceSource.TraceInformation(UiPath_Extensions_CommandLine_Core.UploadToFeedSuccessful, packageId.WrapPii(),
                                packageVersion, currTime, feedId);

                            return true;
                        }

                        break;
                }

                currTime += pollInterval;
                await Task.Delay(pollInterval);
            }

            _businessTraceSource.TraceInformation(UiPath_Extensions_CommandLine_Core.UploadToFeedFailure, packageId.WrapPii(), packageVersion, currTime, feedId);

            return false;
        }

        #endregion

        #region PrivateMethods

        /// <summary>
        /// Null counts are treated as zero. The result is true when any running,
        /// waiting-for-correlation, acquired or ready count is non-zero.
        /// </summary>
        private static bool IsAnyTaskRunningWaitingAcquiredOrReady(BackgroundTaskCount count)
        {
            return !(count.RunningCount.GetValueOrDefault() == 0
                     && count.WaitingForCorrelationCount.GetValueOrDefault() == 0
                     && count.AcquiredCount.GetValueOrDefault() == 0
                     && count.ReadyCount.GetValueOrDefault() == 0);
        }

        /// <summary>
        /// True when the faulted or timed-out count is non-zero, with null counted as zero.
        /// </summary>
        private static bool IsAnyTaskFaultedOrTimedOut(BackgroundTaskCount count)
        {
            return !(count.FaultedCount.GetValueOrDefault() == 0 && count.TimeoutCount.GetValueOrDefault() == 0);
        }

        #endregion
    }
}
