/*
 * Builds the web address of a task's view page from an Orchestrator base URL and a task id.
 */
using System;
using UiPath.Robot.Activities.Api;
using UiPath.DocumentUnderstanding.Persistence;

namespace UiPath.DocumentUnderstanding.Persistence
{
    internal static class OrchestratorUtilities
    {
        internal static string GetTaskUrl(string orchestratorBaseUrl, long? taskId)
        {
            if (string.IsNullOrWhiteSpace(orchestratorBaseUrl))
            {
                throw new ArgumentValueNotSetException(nameof(orchestratorBaseUrl));
            }

            if (!taskId.HasValue)
            {
                throw new ArgumentValueNotSetException(nameof(taskId));
            }

            var url= new Uri(new Uri(orchestratorBaseUrl, UriKind.Absolute), $"tasks/view/{taskId}").ToString();
            return url;
        }
    }
}
