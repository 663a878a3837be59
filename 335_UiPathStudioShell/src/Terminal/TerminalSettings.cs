namespace UiPath.Studio.Shell.Terminal;

/// <summary>
/// Per-Studio terminal preferences.
/// </summary>
public sealed class TerminalSettings
{
    /// <summary>
    /// Id of the last shell picked for a new tab. Empty when nothing has been chosen yet.
    /// </summary>
    public string LastShellId { get; set; } = string.Empty;

    /// <summary>
    /// Whether to install shell integration into new tabs. Defaults on.
    /// </summary>
    public bool ShellIntegrationEnabled { get; set; } = true;
}
