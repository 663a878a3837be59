namespace UiPath.TestManagementHub.Common.Messaging;

/// <summary>
/// Used for manual registration of handler subscription
/// </summary>
public interface ISubscriberRegistrar
{
    /// <summary>
    /// Deprecated. If for some reason you need to unsubscribe, listen on AppDomain shutdown - or have a knowledge of what's happening with the application domain manually.
    /// </summary>
    public void StartSubscribing();
    /// <summary>
    /// Stops the handlers that were registered through StartSubscribing.
    /// </summary>
    public void StopSubscribing();
}
