using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.Services;

/// <summary>
/// A feature that asks the autopilot client for its answers (code fix, workflow fix): it is available while its
/// feature flag is on and the client is available, and says so when the client's availability changes.
/// </summary>
internal abstract class BaseGenerationService : IWithObservableAvailability
{
    protected readonly IAutopilotClient _autopilotClient;
    private readonly IProfile _profile;

    protected BaseGenerationService(IAutopilotClient autopilotClient, IProfile profile)
    {
        _autopilotClient = autopilotClient;
        _profile = profile;
        _autopilotClient.AvailabilityChanged += (s, e) => AvailabilityChanged?.Invoke(this, e);
    }

    public abstract string FeatureFlag { get; }

    public bool IsAvailable => _profile.GetFlag(FeatureFlag) && _autopilotClient.IsAvailable;

    public event EventHandler<EventArgs> AvailabilityChanged;
}
