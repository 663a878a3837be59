/*
 * Declares loading data into in-memory tables and running the merge, both cancellable.
 */
namespace UiPath.IdentityServer.PartitionMerge;

public interface IMerger
{
    Task LoadDataIntoInMemoryDataTable(CancellationToken cancellationToken = default);

    Task MergeAsync(CancellationToken cancellationToken = default);
}
