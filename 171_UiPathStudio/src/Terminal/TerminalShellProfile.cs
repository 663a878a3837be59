namespace UiPath.Studio.Terminal
{
    /// <summary>
    /// One entry of the terminal's shell catalog: a stable id, the name shown to the user and
    /// the command that starts the shell.
    /// </summary>
    public sealed record TerminalShellProfile(
        string Id,
        string DisplayName,
        string Command);
}
