namespace UiPath.Studio.Terminal
{
    /// <summary>
    /// The shell-integration markers read from output: OSC 133 A (prompt start), B (command start),
    /// C (command executing), D (command finished) and OSC 7 (working directory).
    /// </summary>
    internal enum TerminalMarkerKind
    {
        PromptStart,
        CommandStart,
        CommandExecuting,
        CommandFinished,
        WorkingDirectory
    }
}
