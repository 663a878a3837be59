using System;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// Raised with each error that the user sends to the assistant's chat; the chat panel listens.
    /// </summary>
    public interface IAddErrorToAutopilotChatService
    {
        event EventHandler<string> ErrorReceived;
    }
}
