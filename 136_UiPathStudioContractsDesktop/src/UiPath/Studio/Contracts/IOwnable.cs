namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// What owns tree nodes over models of type T: the tree that creates its top nodes hands
    /// itself to them as their owner.
    /// </summary>
    public interface IOwnable<T>
    {
    }
}
