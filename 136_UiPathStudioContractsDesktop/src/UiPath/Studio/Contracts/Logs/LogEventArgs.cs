using System;

namespace UiPath.Studio.Contracts.Logs
{
    /// <summary>
    /// One line written to the studio's output.
    /// </summary>
    public class LogEventArgs : EventArgs
    {
    }
}
