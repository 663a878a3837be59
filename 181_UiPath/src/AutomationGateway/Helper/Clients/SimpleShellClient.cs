/*
 * Gives blocking access to the shell satellite routes: reading studio state, opening or closing a
 * project, and running it in PiP or normal mode. Each call sends a literal path through the shared
 * gateway client, whose simple mode adds "/simple" in front, and deserializes the reply directly.
 * The wait operations delegate to FullShellClient, which wraps the same gateway client. Callers
 * usually wait until studio is ready before opening a project, then wait for the project before
 * running it.
 */
using UiPath.Automation.Plugin.Shell.Satellite.Models;
using UiPath.Automation.Plugin.Workflow.Satellite.Models;
using UiPath.AutomationGateway.Helper.GatewayClient;
using UiPath.AutomationGateway.Helper.Utils;

namespace UiPath.AutomationGateway.Helper.Clients
{
    public class SimpleShellClient
    {
        private readonly IGatewayClient _client;
        /// <summary>
        /// Built from the same gateway client, so both clients talk to the same gateway URL.
        /// </summary>
        public FullShellClient FullClient { get; }


        public SimpleShellClient(IGatewayClient client)
        {
            _client = client;
            FullClient = new FullShellClient(client);
        }


        public StudioStateDescription GetState()
        {
            // The literal matches the shell InspectStudioStateUri and is sent as
            // "/simple/shell/inspect/studio".
            return _client
                .GetSimpleResultAsync<StudioStateDescription>("/shell/inspect/studio")
                .GetResult();
        }


        public StudioStateDescription TryOpenProject(string projectPath)
        {
            // Passing projectPath as the request body makes the gateway client send a POST instead
            // of a GET.
            return _client
                .GetSimpleResultAsync<StudioStateDescription>("/shell/project/open", projectPath)
                .GetResult();
        }


        public StudioStateDescription TryCloseCurrentProject()
        {
            return _client
                .GetSimpleResultAsync<StudioStateDescription>("/shell/project/close")
                .GetResult();
        }


        /// <summary>
        /// By default this allows 20 attempts one second apart, about twenty seconds in total.
        /// </summary>
        public void WaitUntilStudioIsReadyOrThrow(int retryCount = Constants.DefaultRetryCountHigh, int timeBetweenRetries = Constants.TimeBetweenRetriesMs)
        {
            FullClient
                .WaitUntilStudioIsReadyOrThrowAsync(retryCount, timeBetweenRetries)
                .ToCompletion();
        }


        /// <summary>
        /// With reopenProject false, the flag is passed through unchanged to the asynchronous wait.
        /// </summary>
        public void WaitUntilProjectIsOpenOrThrow(string projectPath, bool reopenProject = true)
        {
            FullClient
                .WaitUntilProjectIsOpenOrThrowAsync(projectPath, reopenProject)
                .ToCompletion();
        }


        /// <summary>
        /// PiP is the picture-in-picture run mode. The route has no body, so it is sent as a GET.
        /// </summary>
        public ProjectRunDescription RunInPipMode()
        {
            return _client
                .GetSimpleResultAsync<ProjectRunDescription>("/shell/project/runPip")
                .GetResult();
        }

        public ProjectRunDescription RunInNormalMode()
        {
            return _client
                .GetSimpleResultAsync<ProjectRunDescription>("/shell/project/run")
                .GetResult();
        }
    }
}
