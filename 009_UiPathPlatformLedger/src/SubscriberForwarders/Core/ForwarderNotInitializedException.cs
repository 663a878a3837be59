namespace UiPath.Platform.Ledger.SubscriberForwarders.Core;

/// <summary>
/// Raised when a forwarder is asked to send before it was started.
/// </summary>
public class ForwarderNotInitializedException : Exception
{
    public ForwarderNotInitializedException(string message) : base(message) { }
}
