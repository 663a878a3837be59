/*
 * Supplies an in-process synchronizer by creating a new ScopedSemaphoreSlimLocker for each scope
 * requested.
 */
namespace UiPath.TestManagementHub.Common.Synchronization;

public class SemaphoreSlimSynchronizerFactory : IInProcessSynchronizerFactory
{
    public ISynchronizer GetSynchronizer(string synchronizationScope)
    {
        return new ScopedSemaphoreSlimLocker(synchronizationScope);
    }
}
