using System;

namespace UiPath.Studio.Contracts
{
    /// <summary>Why a transient view (such as the command palette) closed.</summary>
    public enum CloseReason
    {
        Cancelled,
        Confirmed,
        LostFocus
    }

    /// <summary>A transient view closed, for the reason given.</summary>
    [Serializable]
    public class CloseEventArgs : EventArgs
    {
        public CloseEventArgs(CloseReason reason)
        {
            Reason = reason;
        }

        public CloseReason Reason { get; }
    }
}
