namespace UiPath.Studio.Terminal;

/// <remarks>
/// Per-tab session state.
/// </remarks>
public sealed class TerminalTabState
{
    /// <summary>
    /// Matches a TerminalShellProfile id; on non-Windows systems that is the shell's full path.
    /// </summary>
    public string ShellId { get; set; } = "";
    public string Title { get; set; } = "";
    public string ColorId { get; set; } = "";
    /// Last known working directory.
    public string Cwd { get; set; } = "";
    public bool IsActive { get; set; }
}
