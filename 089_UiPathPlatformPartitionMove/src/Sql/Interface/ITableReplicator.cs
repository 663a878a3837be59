/*
 * Contract for copying a single table for entity type T; the returned int comes from the copy.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.Platform.Partition.Move.Sql.Entity;

namespace UiPath.Platform.Partition.Move.Sql.Interface;

public interface ITableReplicator
{
    Task<int> CopyAsync<T>(ReplicatorParameters parameters, System.Threading.CancellationToken cancellationToken);
}
