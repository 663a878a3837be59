/*
 * Async client for the Studio shell endpoints: reading Studio's state, opening and closing a
 * project, and running the open project through the run or runPip routes. Polling helpers sit on
 * top of these. One reads the state repeatedly until Studio reports it is not busy. The other
 * chains close, wait, open and wait, then checks the open project's path. Both helpers throw
 * AutomationGatewayException when their goal is not reached, so a normal return means success.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using UiPath.Automation.Plugin.Shell.Satellite.Models;
using UiPath.Automation.Plugin.Workflow.Satellite.Models;
using UiPath.AutomationGateway.Helper.Exceptions;
using UiPath.AutomationGateway.Helper.GatewayClient;
using UiPath.Studio.Plugin.AutomationGateway.Contracts;

namespace UiPath.AutomationGateway.Helper.Clients
{
    public class FullShellClient
    {
        private readonly IGatewayClient _client;

        public FullShellClient(IGatewayClient client)
        {
            _client = client;
        }

        public async Task<IInspectionResult<StudioStateDescription>> GetStateAsync()
        {
            return await _client.GetFullResultAsync<StudioStateDescription>("/shell/inspect/studio");
        }

        public async Task<IInspectionResult<StudioStateDescription>> TryOpenProjectAsync(string projectPath)
        {
            // Unlike the other shell calls, this passes the project path as a second argument to
            // GetFullResultAsync.
            return await _client.GetFullResultAsync<StudioStateDescription>("/shell/project/open", projectPath);
        }

        public async Task<IInspectionResult<StudioStateDescription>> TryCloseCurrentProjectAsync()
        {
            return await _client.GetFullResultAsync<StudioStateDescription>("/shell/project/close");
        }

        /// <summary>
        /// The defaults give 20 attempts one second apart, so about 20 seconds plus request time
        /// before giving up.
        /// </summary>
        public async Task<IInspectionResult<StudioStateDescription>>
            WaitUntilStudioIsReadyOrThrowAsync(int retryCount = 20, int timeBetweenRetries = 1000)
        {
            while (retryCount > 0)
            {
                try
                {
                    var resultState = await GetStateAsync();
                    // Comparing the nullable bool to false keeps polling when Result is null. Only
                    // an explicit IsBusy of false ends the wait.
                    if (resultState.Result?.IsBusy == false)
                    {
                        return resultState;
                    }
                }
                catch (Exception ex)
                {
                    // A failed request is traced and counted as one attempt, and the loop goes on.
                    Trace.TraceError(ex.ToString());
                }

                await Task.Delay(timeBetweenRetries);
                --retryCount;
            }

            // Reached once retryCount runs down to zero, or at once if it started at zero or
            // below.
            throw new AutomationGatewayException("Studio failed to become ready in time.");
        }

        public async Task<IInspectionResult<StudioStateDescription>> WaitUntilProjectIsOpenOrThrowAsync(
            string projectPath, bool reopenProject = true)
        {
            var state = await WaitUntilStudioIsReadyOrThrowAsync();

            // With reopenProject left at true, the project is closed and opened again even when it
            // is already the current one.
            if (state?.Result?.CurrentProject?.Path == projectPath && !reopenProject)
            {
                return state;
            }

            // The close and open results are ignored; only the readiness waits and the final path
            // check decide the outcome.
            await TryCloseCurrentProjectAsync();
            await WaitUntilStudioIsReadyOrThrowAsync();

            await TryOpenProjectAsync(projectPath);

            state = await WaitUntilStudioIsReadyOrThrowAsync();
            // The path must match exactly as a string, so the same folder written differently
            // counts as a failed open.
            if (state?.Result?.CurrentProject?.Path != projectPath)
            {
                throw new AutomationGatewayException("The specified project was not opened properly in Studio.");
            }

            return state;
        }

        public async Task<IInspectionResult<ProjectRunDescription>> RunInPipMode()
        {
            return await _client.GetFullResultAsync<ProjectRunDescription>("/shell/project/runPip");
        }

        public async Task<IInspectionResult<ProjectRunDescription>> RunInNormalMode()
        {
            return await _client.GetFullResultAsync<ProjectRunDescription>("/shell/project/run");
        }
    }
}
