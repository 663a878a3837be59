/*
 * Relays error text to subscribers: SendError raises ErrorReceived with this service as sender,
 * and does nothing when no handler is attached.
 */
using System;
using UiPath.Studio.Shell.Errors;

namespace UiPath.Studio.Shell.Errors
{
	public interface ISendErrorToAutopilotChatService
	{
		void SendError(string error);
	}
}

namespace UiPath.Studio.Shell.Errors
{
	internal sealed class AddErrorToAutopilotChatService : Contracts.IAddErrorToAutopilotChatService, ISendErrorToAutopilotChatService
	{
		public event EventHandler<string> ErrorReceived;

		public void SendError(string error)
		{
			ErrorReceived?.Invoke(this, error);
		}
	}
}
