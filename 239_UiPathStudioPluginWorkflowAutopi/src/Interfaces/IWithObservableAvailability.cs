using System;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;

/// <summary>
/// A service that may be unavailable, and says when that changes.
/// </summary>
public interface IWithObservableAvailability
{
    bool IsAvailable { get; }

    event EventHandler<EventArgs> AvailabilityChanged;
}
