using System;
using Newtonsoft.Json;
using UiPath.Studio.OnlineServices.Models;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Models;

/// <summary>
/// A request body sent to an autopilot service; each request names its service's address from the connection settings.
/// The correlation id ties the request, its response and its analytics events together.
/// </summary>
public abstract class AutopilotRequest
{
    [JsonIgnore]
    public string CorrelationId { get; set; } = Guid.NewGuid().ToString();

    public abstract string GetEndpointUrl(IOnlineServicesConnectionSettings settingsService);
}
