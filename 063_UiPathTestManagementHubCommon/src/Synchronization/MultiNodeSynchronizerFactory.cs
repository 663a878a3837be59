/*
 * Creates a new MultiNodeLocker for every scope it is asked for. Each locker binds to the unit of
 * work that is current on the shared provider at the moment it is created.
 */
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.TestManagementHub.Common.Synchronization;

public class MultiNodeSynchronizerFactory : ISynchronizerFactory
{
    private readonly IUnitOfWorkProvider _uowProvider;

    public MultiNodeSynchronizerFactory(IUnitOfWorkProvider uowProvider)
    {
        _uowProvider = uowProvider;
    }

    public ISynchronizer GetSynchronizer(string synchronizationScope)
    {
        return new MultiNodeLocker(_uowProvider, synchronizationScope);
    }
}
