/*
 * Contract for cleaning a single table, with all settings passed in one CleanerParameters object.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.Platform.Partition.Move.Sql.Entity;

namespace UiPath.Platform.Partition.Move.Sql.Interface;

public interface ITableCleaner
{
    Task CleanAsync(CleanerParameters parameters, System.Threading.CancellationToken cancellationToken);
}
