namespace UiPath.Studio.Terminal;

/// <summary>
/// The only terminal type Application code sees. Keeps the terminal implementation
/// behind a single contract so an alternative implementation can be slotted in later
/// without rippling changes through the Application layer.
/// </summary>
public interface ITerminalProcess : IDisposable
{
    /// <summary>
    /// The contract all terminal consumers use.
    /// </summary>
    int ProcessId { get; }
    bool HasExited { get; }
    Stream InputStream { get; }
    Stream OutputStream { get; }

    void Resize(short columns, short rows);

    string GetCurrentDirectory();

    /// <summary>Whether any child process is running under the terminal session.</summary>
    bool HasRunningChildProcess();

    /// <summary>
    /// Exit code of the foreground process for the still-open session, or
    /// <c>null</c> when the session has no reliable exit code. Implementations
    /// without an exit code source return null.
    /// </summary>
    int? GetExitCode();
}
