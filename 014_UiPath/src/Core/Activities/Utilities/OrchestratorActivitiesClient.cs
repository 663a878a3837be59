/*
 * Holds an Orchestrator Web API client together with the robot name, robot key and process name it
 * was built for, passing the base address and credentials to UiPathWebApi with no extra delegating
 * handlers. Constants give default and maximum top values of 100 and a 30000 default timeout.
 */
using Microsoft.Rest;
using System;
using System.Net.Http;
using UiPath.Orchestrator.Client;

namespace UiPath.Core.Activities.Utilities
{
    public class OrchestratorActivitiesClient : UiPathWebApi
    {
        public const int DefaultTopValue = 100;
        public const int MaximumTopValue = 100;
        public const int DefaultTimeout = 30000;

        public string RobotName { get; private set; }
        public string RobotKey { get; private set; }
        public string ProcessName { get; private set; }

        public OrchestratorActivitiesClient(Uri baseUri, ServiceClientCredentials credentials, string robotName, string robotKey, string processName) 
            : base(baseUri, credentials, new DelegatingHandler[0])
        {
            this.RobotName = robotName;
            this.RobotKey = robotKey;
            this.ProcessName = processName;
        }
    }
}
