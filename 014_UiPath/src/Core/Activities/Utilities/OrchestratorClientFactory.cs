/*
 * Builds an OrchestratorActivitiesClient from the string-keyed dictionary registered as an
 * extension on the activity context. The robot id and the entry named by baseUriKeyName are
 * required, while robot and process names are optional. The robot id serves as both the
 * credentials and the client's RobotKey, and the timeout is set on its HttpClient.
 */
using Microsoft.Rest;
using System;
using System.Activities;
using System.Collections.Generic;
using UiPath.Core.Activities.Properties;
using UiPath.Orchestrator.Client.Utilities;

namespace UiPath.Core.Activities.Utilities
{
    // Part 452 (same assembly) has a UiPath.Core.Resources namespace, which would hide this class.
    using Resources = UiPath.Core.Activities.Properties.Resources;
    public class OrchestratorClientFactory
    {
        private const string RobotId = "RobotId";
        private const string RobotName = "RobotName";
        private const string ProcessName = "ProcessName";

        public static OrchestratorActivitiesClient GenerateClient(AsyncCodeActivityContext context, string baseUriKeyName, TimeSpan timeout)
        {
            var extensions = context.GetExtension<Dictionary<string, object>>();

            // Throws with the ServiceError message when the extension is missing, lacks a robot
            // id, or has no base URI entry or one that is empty or whitespace.
            if (extensions == null || !extensions.ContainsKey(RobotId) || !extensions.ContainsKey(baseUriKeyName)
                || string.IsNullOrWhiteSpace(extensions[baseUriKeyName].ToString()))
            {
                throw new Exception(Resources.ServiceError);
            }

            var robotId = extensions[RobotId].ToString();
            var baseUri = extensions[baseUriKeyName].ToString();
            // Absent optional entries become null on the client.
            string robotName = extensions.ContainsKey(RobotName) ? extensions[RobotName].ToString() : null;

            string processName = extensions.ContainsKey(ProcessName) ? extensions[ProcessName].ToString() : null;

            ServiceClientCredentials credentials = new OrchestratorRobotCredentials(robotId);

            // new Uri throws UriFormatException if the entry is not a valid absolute URI.
            OrchestratorActivitiesClient client = new OrchestratorActivitiesClient(new Uri(baseUri), credentials, robotName, robotId, processName);

            client.HttpClient.Timeout = timeout;

            return client;
        }
    }
}
