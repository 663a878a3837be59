namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// What owns tree nodes over models of type T: the tree that creates its top nodes hands
    /// itself to them as their owner; a node may own the nodes below it.
    /// </summary>
    public interface IOwnable<T>
    {
        /// <summary>What owns this one in turn; null for the tree itself.</summary>
        IOwnable<T> Owner { get; }
    }
}
