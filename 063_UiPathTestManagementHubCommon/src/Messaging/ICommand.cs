namespace UiPath.TestManagementHub.Common.Messaging;

/// <summary>
/// A message that asks one handler to do something.
/// </summary>
public interface ICommand : IMessage
{
}
