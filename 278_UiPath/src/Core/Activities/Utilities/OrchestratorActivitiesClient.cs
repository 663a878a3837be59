using System;
using System.Net.Http;
using UiPath.Orchestrator.Client;

namespace UiPath.Core.Activities.Utilities
{
    /// <summary>The server's API client over an HTTP client that signs its requests.</summary>
    public class OrchestratorActivitiesClient : UiPathWebApi
    {
        public OrchestratorActivitiesClient(Uri baseUri, HttpClient httpClient) : base(baseUri, httpClient)
        {
        }
    }
}
