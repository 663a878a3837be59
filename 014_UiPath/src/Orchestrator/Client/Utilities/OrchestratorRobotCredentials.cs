/*
 * Supplies robot-key credentials to a Microsoft.Rest service client: initialization sets the
 * client's default Authorization header to scheme UiRobot with the key, so each later request
 * carries it.
 */
using System.Net.Http.Headers;
using Microsoft.Rest;

namespace UiPath.Orchestrator.Client.Utilities
{
    public class OrchestratorRobotCredentials : ServiceClientCredentials
    {
        private readonly string _robotKey;

        public OrchestratorRobotCredentials(string robotKey)
        {
            _robotKey = robotKey;
        }

        public override void InitializeServiceClient<T>(ServiceClient<T> client)
        {
            client.HttpClient.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("UiRobot", _robotKey);
        }

    }
}
