namespace UiPath.Studio.Terminal
{
    /// <summary>
    /// Starts a terminal's shell at the given size; the environment holds the variables to set on top
    /// of the inherited ones.
    /// </summary>
    public interface ITerminalProcessFactory
    {
        ITerminalProcess Start(
            string command,
            string workingDirectory,
            short columns,
            short rows,
            IReadOnlyDictionary<string, string> environment = null,
            IReadOnlyList<string> arguments = null);
    }
}
