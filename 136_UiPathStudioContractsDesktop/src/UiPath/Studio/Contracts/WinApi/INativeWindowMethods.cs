namespace UiPath.Studio.Contracts.WinApi
{
    /// <summary>
    /// Windows' window functions that the studio calls; the desktop host hands in the
    /// implementation.
    /// </summary>
    public interface INativeWindowMethods
    {
        /// <summary>Lets the process with this id bring its window to the foreground.</summary>
        bool AllowSetForegroundWindow(int processId);
    }
}
