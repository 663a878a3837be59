/*
 * Answers AI robot project requests without doing any work, returning an already completed task
 * from each method.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Activities.Api.AiRobot;
using UiPath.Studio.Plugin.Workflow.Contracts.AiRobot;
using UiPath.Studio.Project.Client.Ipc.Services;

namespace UiPath.Studio.Plugin.Workflow.NoOpServices
{
    internal class NoOpAiRobotServiceProjectEndpoint : TwoWayProjectEndpointBase<IAiRobotServiceShellEndpoint>, IAiRobotServiceProjectEndpoint
    {
        public Task<IEnumerable<KeyValuePair<string, HealingFilesSummary>>> LoadHealingFiles(string folderPath)
        {
            // An empty sequence rather than null, so callers can enumerate the result without
            // checking.
            return Task.FromResult(Enumerable.Empty<KeyValuePair<string, HealingFilesSummary>>());
        }

        /// <summary>
        /// False reports that no web view panel was initialized, and the message handler below
        /// replies with null.
        /// </summary>
        public Task<bool> OnWebViewPanelInitialization(string id) => Task.FromResult(false);
        public Task<string> HandleMessageFromWebView(string id, string message) => Task.FromResult<string>(null);
    }
}
