namespace UiPath.TestManagementHub.Common.Messaging;

/// <summary>
/// Marker for any message subscriber, whatever message types it handles.
/// </summary>
public interface ISubscriber
{
}
