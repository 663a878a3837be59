namespace UiPath.Studio.Terminal
{
    /// <summary>A tab's indicator: nothing, work in progress, or a result waiting to be seen.</summary>
    internal enum TerminalActivity
    {
        None,
        Working,
        Attention
    }
}
