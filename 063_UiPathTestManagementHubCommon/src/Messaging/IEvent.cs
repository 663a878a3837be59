namespace UiPath.TestManagementHub.Common.Messaging;

/// <summary>
/// A message that tells every subscriber that something happened.
/// </summary>
public interface IEvent : IMessage
{
}
