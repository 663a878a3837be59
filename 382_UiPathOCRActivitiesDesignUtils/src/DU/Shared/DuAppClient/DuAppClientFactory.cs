using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Activities.Api.Base;
using UiPath.Robot.Activities.Api;

namespace UiPath.DU.Shared.DuAppClient;

internal class DuAppClientFactory
{
    /// <summary>
    /// The scope under which the host knows the document-understanding service.
    /// </summary>
    public const string DuAppScope = "DocumentUnderstanding";

    /// <summary>
    /// The service's address and a token come from the access provider; a robot's runtime, when
    /// given, adds the headers that the robot sends with each request.
    /// </summary>
    public async Task<IDuAppClient> GetClient(IAccessProvider accessProvider, IWorkflowRuntime workflowRuntime)
    {
        if (accessProvider == null)
        {
            throw new ArgumentNullException(nameof(accessProvider));
        }

        var serviceUrl = await accessProvider.GetResourceUrl(DuAppScope);
        if (string.IsNullOrEmpty(serviceUrl))
        {
            throw new InvalidOperationException($"The host has no address for the {DuAppScope} service.");
        }

        var headers = workflowRuntime?.OrchestratorSettings?.GetHeaders()?.ToDictionary(h => h.Key, h => h.Value)
            ?? new Dictionary<string, string>();
        headers["Authorization"] = "Bearer " + await accessProvider.GetAccessToken(DuAppScope);

        return new DuAppClient(new Uri(serviceUrl.TrimEnd('/') + "/"), headers);
    }
}
