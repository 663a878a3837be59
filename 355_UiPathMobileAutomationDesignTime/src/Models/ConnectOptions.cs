using System;

namespace UiPath.MobileAutomation.DesignTime.Models
{
    /// <summary>
    /// The options of a client connected for a live run.
    /// </summary>
    internal class ConnectOptions
    {
        public event EventHandler SessionStopped;

        public void OnSessionStopped()
        {
            SessionStopped?.Invoke(this, EventArgs.Empty);
        }
    }
}
