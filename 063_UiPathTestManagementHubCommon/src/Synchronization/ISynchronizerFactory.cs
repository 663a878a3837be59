namespace UiPath.TestManagementHub.Common.Synchronization;

public interface ISynchronizerFactory
{
    /// <summary>
    /// Calls that use the same scope string share one lock.
    /// </summary>
    public ISynchronizer GetSynchronizer(string synchronizationScope);
}
