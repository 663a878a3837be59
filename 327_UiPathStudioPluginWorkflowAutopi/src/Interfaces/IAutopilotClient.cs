using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.Interfaces;

/// <summary>
/// The client of the autopilot services that the generation services (code fix, workflow fix) send their requests
/// through: the request goes to its service's address and the JSON answer comes back as the response model. It is
/// available while the autopilot service can be reached.
/// </summary>
public interface IAutopilotClient : IWithObservableAvailability
{
    Task<TResponse> RequestAsync<TRequest, TResponse>(TRequest request, TimeSpan timeout, CancellationToken cancellationToken);
}
