/*
 * Describes one HTTP call to the assets service as a relative path, body content and method.
 */
using System.Net.Http;

namespace UiPath.Studio.Orchestrator.Assets.Models.Requests.Interfaces
{
    public interface IOrchestratorAssetsServiceRequest
    {
        string RestPath { get; }

        HttpContent Content { get; }

        HttpMethod Method { get; }
    }
}
