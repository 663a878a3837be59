using System;

namespace UiPath.Executor.Debugger.Client.Models
{
    /// <summary>
    /// The reason handed to the stop callback when the debugging peer can no longer be reached.
    /// </summary>
    public class CommunicationException : Exception
    {
        public CommunicationException(string message) : base(message)
        {
        }
    }
}
