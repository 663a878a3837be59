namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// What owns tree nodes over models of type T: the tree that creates its top nodes hands
    /// itself to them as their owner; a node can own the nodes below it in turn.
    /// </summary>
    public interface IOwnable<T>
    {
        /// <summary>What owns this one; null at the top of the chain.</summary>
        IOwnable<T> Owner { get; }
    }
}
