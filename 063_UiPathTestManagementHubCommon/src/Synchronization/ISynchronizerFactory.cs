namespace UiPath.TestManagementHub.Common.Synchronization;

public interface ISynchronizerFactory
{
    /// <summary>
    /// Calls that use the same scope string share one lock.
    /// </summary>
    public ISynchronizer GetSynchronizer(string synchronizationScope);

    /// <summary>
    /// A synchronizer that background tasks wait on and hold until they dispose it.
    /// </summary>
    public BackgroundSynchronizer CreateBackgroundSynchronizer() => new();
}
