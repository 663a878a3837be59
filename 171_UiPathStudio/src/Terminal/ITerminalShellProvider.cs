namespace UiPath.Studio.Terminal
{
    /// <summary>The shells a new terminal tab can start, and the one it starts when none is chosen.</summary>
    public interface ITerminalShellProvider
    {
        IReadOnlyList<TerminalShellProfile> GetAvailableShells();

        TerminalShellProfile GetDefaultShell();
    }
}
