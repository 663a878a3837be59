namespace UiPath.Studio.Contracts.Logs.Services
{
    /// <summary>
    /// A plug-in's styles for output window entries: the resource keys of the text and label styles of the entries
    /// it knows (null for the others, which keep the default style).
    /// </summary>
    public interface ILogStyleService
    {
        /// <summary>Where the service stands among the others (the first that names a style wins).</summary>
        int Priority { get; }

        string GetTextBlockStyleKey(ILogEntryViewModel logEntryViewModel);

        string GetLabelStyleKey(ILogEntryViewModel logEntryViewModel);
    }

    /// <summary>
    /// The output window's style services, to which the plug-ins add theirs.
    /// </summary>
    public interface ILogStyleServiceAggregator
    {
        void Add(ILogStyleService logStyleService);
    }
}
