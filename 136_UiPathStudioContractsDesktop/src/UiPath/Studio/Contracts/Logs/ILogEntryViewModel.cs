namespace UiPath.Studio.Contracts.Logs
{
    /// <summary>
    /// An entry of the output window.
    /// </summary>
    public interface ILogEntryViewModel
    {
        string Message { get; }

        /// <summary>The kind of entry that the output window's toggles filter on (e.g. "AssertPass").</summary>
        string Tag { get; }
    }
}
