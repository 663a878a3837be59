/*
 * Runs a queued insights request as a background task. It first re-reads the request by id. If the
 * lookup returns a request, the factory picks a handler for that request's report type and runs it
 * with a fresh InsightsRequestContext. An exception from that step is written into the context and
 * logged, and the task returns a failed result. A null lookup is only logged, and the task still
 * returns Ok.
 */
using System;
using Microsoft.Extensions.Logging;
using System.Threading;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Reporting.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.Reporting.Abstractions.DTOs;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Reporting.Insights;
using UiPath.TestManagementHub.Reporting.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.Reporting.BackgroundTasks
{
    /// <summary>
    /// The attribute ties this class to the name in HandlerName, so the name and the class must
    /// stay in step.
    /// </summary>
    [BackgroundTaskHandler(HandlerName)]
    public class InsightsRequestHandler : IBackgroundTaskHandler<InsightsRequestHandlerArgs, ReportingBackgroundTask>
    {
        public const string HandlerName = "InsightsRequestHandler";

        private readonly ILogger<InsightsRequestHandler> _logger;
        private readonly IInsightsRequestHandlerFactory _insightsRequestHandlerFactory;
        private readonly UiPath.TestManagementHub.Reporting.Abstractions.ServiceInterfaces.IInsightsService _insightsService;

        public InsightsRequestHandler(
            ILogger<InsightsRequestHandler> logger,
            IInsightsRequestHandlerFactory insightsRequestHandlerFactory,
            UiPath.TestManagementHub.Reporting.Abstractions.ServiceInterfaces.IInsightsService insightsService)
        {
            _logger = logger;
            _insightsRequestHandlerFactory = insightsRequestHandlerFactory;
            _insightsService = insightsService;
        }

        public async Task<BackgroundTaskResult> ExecuteAsync(InsightsRequestHandlerArgs args, ReportingBackgroundTask backgroundTask, CancellationToken ct = default)
        {
            _logger.LogInformation("{HandlerName} started. RequestId: {RequestId}", HandlerName, args.InsightsRequest.Id);

            // This stays Ok unless the handler throws, so a request that is no longer found also
            // ends as Ok.
            BackgroundTaskResult result = BackgroundTaskResult.Ok;

            InsightsRequestApiDto insightsRequest = args.InsightsRequest;

            // The stored copy is used instead of the payload in args, so the handler sees the
            // request as it is now. The log message names two reasons the lookup can come back
            // null.
            InsightsRequestApiDto latestInsightsRequest = await GetLatestInsightsRequest(insightsRequest);

            if (latestInsightsRequest != null)
            {
                // The context is disposed when this block ends, after the catch has set its error
                // fields.
                using var context = new InsightsRequestContext();

                try
                {
                    // The handler is chosen from the report type of the re-read request, not the
                    // one in args.
                    IInsightsRequestHandler reportGenerator = _insightsRequestHandlerFactory.GetInsightsRequestHandler(latestInsightsRequest.ReportType);

                    await reportGenerator.HandleRequestAsync(latestInsightsRequest, context);
                }
                catch (Exception ex)
                {
                    context.IsError = true;
                    context.ErrorMessage = ex.GetDetails();
                    _logger.LogError("Error in {InsightsTaskHandler}, Error: {ErrorMessage}", HandlerName, context.ErrorMessage);

                    result = BackgroundTaskResult.Failed(ex, false, false);
                }
            }
            else
            {
                _logger.LogInformation("Cannot execute Insights Request, Id: {RequestId}, either it is deleted by user, or max retries are exhausted.", insightsRequest.Id);
            }

            _logger.LogInformation("{HandlerName} finished.", HandlerName);

            return result;
        }

        /// <summary>
        /// The generic parameter keeps the caller's DTO type. Here T is inferred as
        /// InsightsRequestApiDto, and only the Id is passed on.
        /// </summary>
        private Task<T> GetLatestInsightsRequest<T>(T insightsRequest)where T : InsightsRequestApiDto{
            return _insightsService.GetByIdAsync<T>(insightsRequest.Id, false);
        }
    }
}
