/*
 * Background task handler that takes an object type and id, resolves the matching clean-up facade
 * from a factory, and removes that object's artifacts. The scheduler finds it through the name in
 * the BackgroundTaskHandler attribute and calls ExecuteAsync. Success returns
 * BackgroundTaskResult.Ok, while any exception is logged as a warning and rethrown.
 */
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;

using System.Threading;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

namespace UiPath.TestManagementHub.TestManagement.BackgroundTasks
{
    [BackgroundTaskHandler(HandlerName)]
    public class CleanUpBackgroundTaskHandler : IBackgroundTaskHandler<ObjectCleanUpArgs, CoreBackgroundTask>
    {
        /// <summary>
        /// The class name is used as the handler name, which is shared by the registration
        /// attribute and the log messages.
        /// </summary>
        private const string HandlerName = nameof(CleanUpBackgroundTaskHandler);
        private readonly ILogger<CleanUpBackgroundTaskHandler> _logger;
        private readonly ICleanUpFacadeFactory _cleanUpFacadeFactory;
        public CleanUpBackgroundTaskHandler(
            ILogger <CleanUpBackgroundTaskHandler> logger,
            ICleanUpFacadeFactory cleanUpFacadeFactory)
        {
            _logger = logger;
            _cleanUpFacadeFactory = cleanUpFacadeFactory;
        }

        public async Task<BackgroundTaskResult> ExecuteAsync(ObjectCleanUpArgs args, CoreBackgroundTask backgroundTask, CancellationToken ct = default)
        {
            _logger.LogInformation("{HandlerName} started, ObjectType={ObjectType}, ObjectId={ObjectId}", HandlerName, args.ObjectType, args.ObjectId);

            try
            {
                // The choice of facade depends only on args.ObjectType. Resolving it inside the
                // try means a factory failure is logged the same way as a clean-up failure.
                var cleanUpFacade = _cleanUpFacadeFactory.GetCleanUpFacade(args.ObjectType);

                // clean up the artifacts for the object
                await cleanUpFacade.CleanUpAsync(args.ObjectId);

            }
            catch (System.Exception e)
            {
                _logger.LogWarning("Could not clean up ObjectType={ObjectType}, ObjectId={ObjectId} and its artifacts. Reason: {Message}", args.ObjectType, args.ObjectId, e.Message);
                // A bare throw keeps the original stack trace and makes the task fail instead of
                // returning Ok.
                throw;
            }

            // This finish message is only logged after the clean-up has completed without
            // throwing.
            _logger.LogInformation("{HandlerName} finished, ObjectType={ObjectType}, ObjectId={ObjectId}", HandlerName, args.ObjectType, args.ObjectId);

            return BackgroundTaskResult.Ok;
        }
    }
}
