/*
 * Forwards to ActivityContext extension methods, either to build an Orchestrator client with a
 * timeout and folder path or to read the Orchestrator URL, and exposes both through
 * IOrchestratorService.
 */
using System.Activities;
using System.Threading;

namespace UiPath.DocumentUnderstanding.Persistence
{
    public class OrchestratorService : IOrchestratorService
    {
        public IOrchestratorClient GetOrchestratorClient(ActivityContext context, int timeoutMs,
            string folderPath, CancellationToken cancellationToken) =>
            context.GenerateClientFromContext(timeoutMs, folderPath, cancellationToken);

        public string GetOrchestratorUrl(ActivityContext context) => context.GetOrchestratorUrl();
    }
}
