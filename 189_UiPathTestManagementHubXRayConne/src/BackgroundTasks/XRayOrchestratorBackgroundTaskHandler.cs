/*
 * Runs a queued background job that synchronizes one test execution, identified by its
 * TmTestExecutionId, through IXRayTestExecutionFacade. The handler keeps no state beyond the
 * injected logger and facade. On success it returns BackgroundTaskResult.Ok. An
 * HttpClientApiException is logged with its response body and then rethrown, while any other
 * exception passes through without being logged by this handler.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.XRay.Connector.Services;

namespace UiPath.TestManagementHub.XRay.Connector.BackgroundTasks
{
    public class XRayOrchestratorBackgroundTaskHandler : IBackgroundTaskHandler<XRayOrchestratorBackgroundTaskArgs, XRayBackgroundTask>, IBackgroundTaskHandler
    {
        private readonly ILogger<XRayOrchestratorBackgroundTaskHandler> _logger;
        private readonly IXRayTestExecutionFacade _testExecutionFacade;
        
        public XRayOrchestratorBackgroundTaskHandler(
            ILogger<XRayOrchestratorBackgroundTaskHandler> logger,
            IXRayTestExecutionFacade testExecutionFacade)
        {
            _logger = logger;
            _testExecutionFacade = testExecutionFacade;
        }

        public async Task<BackgroundTaskResult> ExecuteAsync(
            XRayOrchestratorBackgroundTaskArgs args,
            XRayBackgroundTask backgroundTask,
            CancellationToken ct = default)
        {
            _logger.LogInformation($"Starting background task {nameof(XRayOrchestratorBackgroundTaskArgs)} with args: {args}");
            
            try
            {
                await _testExecutionFacade.SynchronizeTestExecutionAsync(args.TmTestExecutionId);
                return BackgroundTaskResult.Ok;
            }
            catch (HttpClientApiException ex)
            {
                // Only HTTP API failures reach this branch, and ResponseContent holds the body the
                // remote API returned, which is the main clue when a sync fails.
                _logger.LogError(ex, $"Error during XRay synchronization for executionId {args.TmTestExecutionId}:{Environment.NewLine}{ex.ResponseContent}.");
                throw; // so the task is marked as failed.
            }
        }
    }
}
