namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// An item that is saved to a file; FilePath is null until it has one.
    /// </summary>
    public interface IPersistableItem
    {
        string FilePath { get; }

        /// <summary>The name the item is shown under.</summary>
        string DisplayName { get; }
    }
}
