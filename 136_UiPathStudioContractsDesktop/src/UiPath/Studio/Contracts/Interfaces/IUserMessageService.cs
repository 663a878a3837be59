namespace UiPath.Studio.Contracts.Interfaces
{
    public enum MessagePriority
    {
        Low,
        Normal,
        High
    }

    /// <summary>
    /// A message shown to the user in the studio's notification area.
    /// </summary>
    public interface IUserMessage
    {
        string Text { get; }

        MessagePriority Priority { get; }
    }

    public interface IUserMessageService
    {
        IUserMessage NewMessage(MessagePriority priority, string text);
    }
}
