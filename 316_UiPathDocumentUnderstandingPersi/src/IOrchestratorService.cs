/*
 * Supplies an Orchestrator client built from an activity context, a millisecond timeout, a folder
 * path and a cancellation token, and returns the Orchestrator URL.
 */
using System.Activities;
using System.Threading;

namespace UiPath.DocumentUnderstanding.Persistence
{
    public interface IOrchestratorService
    {
        IOrchestratorClient GetOrchestratorClient(ActivityContext context, int timeoutMs, string folderPath, CancellationToken cancellationToken);
        string GetOrchestratorUrl(ActivityContext context);
    }
}
