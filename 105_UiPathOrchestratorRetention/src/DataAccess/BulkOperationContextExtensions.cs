using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Reflection;
using UiPath.Orchestrator.Core.Interfaces.Model;
using UiPath.Orchestrator.DataAccess.Common.Abstractions;

namespace UiPath.Orchestrator.DataAccess.Comon.Util;

public static class BulkOperationContextExtensions
{
    /// <summary>
    /// Deletes the rows of TEntity's table with the given ids, in batches of the options' size
    /// (1000 when none is given, below the servers' parameter limits); the ids go as parameters.
    /// </summary>
    public static async Task BulkDeleteAsync<TEntity>(this IBulkOperationContext context, IEnumerable<long> ids, BulkOperationOptions options)
    {
        var table = typeof(TEntity).GetCustomAttribute<TableAttribute>()?.Name ?? typeof(TEntity).Name + "s";
        foreach (var batch in ids.Chunk(options?.BatchSize ?? 1000))
        {
            var placeholders = string.Join(", ", batch.Select((_, i) => "{" + i + "}"));
            await context.Database.ExecuteSqlCommandAsync($"DELETE FROM [{table}] WHERE [Id] IN ({placeholders})", batch.Cast<object>().ToArray());
        }
    }
}
