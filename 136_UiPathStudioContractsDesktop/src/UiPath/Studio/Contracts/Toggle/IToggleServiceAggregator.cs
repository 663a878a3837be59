namespace UiPath.Studio.Contracts.Toggle
{
    /// <summary>
    /// The output window's toggle services, to which the plug-ins add theirs.
    /// </summary>
    public interface IToggleServiceAggregator
    {
        void Add(IToggleService toggleService);
    }
}
