using System;

using UiPath.Studio.Contracts.Features;

namespace UiPath.Studio.Features.Desktop;

/// <summary>
/// Handler for one feature's availability; disposable, so whoever creates one disposes it.
/// </summary>
public interface IFeatureValueHandler : IDisposable
{
    /// <summary>
    /// The feature this handler is related to.
    /// </summary>
    FeatureId Feature { get; }

    /// <summary>
    /// Calls the delegate method to check the availability of the function.
    /// </summary>
    /// <param name="context">Optional context object passed to the delegate method.</param>
    /// <param name="showNotification">Show notification toast or not.</param>
    bool CheckAvailable(object context = null, bool showNotification = true);

    /// <summary>
    /// Notifies the Platform to refresh the UI and update the availability of the Feature.
    /// </summary>
    void Refresh();

    /// <summary>
    /// Creates a handler for the given feature id, for use where handlers are built on demand
    /// rather than registered ahead of time.
    /// </summary>
    public delegate IFeatureValueHandler Factory(FeatureId featureId);
}
