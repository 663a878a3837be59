// Stand-in for the bulk-operations library (not served here): the rows are written through the
// context in batches of BulkConfig.BatchSize; like bulk writes, it leaves the change tracker as it
// found it (rows it inserted or loaded stay untracked).
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore;

namespace EFCore.BulkExtensions;

public static class DbContextBulkExtensions
{
    private enum Operation
    {
        Insert,
        InsertOrUpdate,
        Update,
        Delete,
    }

    public static Task BulkInsertAsync<T>(this DbContext context, IEnumerable<T> entities, BulkConfig bulkConfig = null, Action<decimal> progress = null) where T : class
        => WriteAsync(context, entities, bulkConfig, progress, Operation.Insert);

    /// <summary>
    /// Rows whose primary key is found are updated with all their values, the others inserted.
    /// </summary>
    public static Task BulkInsertOrUpdateAsync<T>(this DbContext context, IEnumerable<T> entities, BulkConfig bulkConfig = null, Action<decimal> progress = null) where T : class
        => WriteAsync(context, entities, bulkConfig, progress, Operation.InsertOrUpdate);

    /// <summary>
    /// Rows whose primary key is found are updated (but for BulkConfig.PropertiesToExclude); the
    /// others are passed over.
    /// </summary>
    public static Task BulkUpdateAsync<T>(this DbContext context, IEnumerable<T> entities, BulkConfig bulkConfig = null, Action<decimal> progress = null, CancellationToken cancellationToken = default) where T : class
        => WriteAsync(context, entities, bulkConfig, progress, Operation.Update, cancellationToken);

    /// <summary>
    /// Rows are deleted by primary key; keys not found are passed over.
    /// </summary>
    public static Task BulkDeleteAsync<T>(this DbContext context, IEnumerable<T> entities, BulkConfig bulkConfig = null, Action<decimal> progress = null) where T : class
        => WriteAsync(context, entities, bulkConfig, progress, Operation.Delete);

    private static async Task WriteAsync<T>(DbContext context, IEnumerable<T> entities, BulkConfig bulkConfig, Action<decimal> progress, Operation operation, CancellationToken cancellationToken = default) where T : class
    {
        var rows = entities.ToList();
        var batchSize = bulkConfig?.BatchSize > 0 ? bulkConfig.BatchSize : 2000;
        var done = 0;
        foreach (var batch in rows.Chunk(batchSize))
        {
            var trackedBefore = context.ChangeTracker.Entries().Select(e => e.Entity).ToHashSet(ReferenceEqualityComparer.Instance);
            foreach (var entity in batch)
            {
                await StageAsync(context, entity, operation, bulkConfig?.PropertiesToExclude);
            }

            await context.SaveChangesAsync(cancellationToken);

            foreach (var entry in context.ChangeTracker.Entries().Where(e => !trackedBefore.Contains(e.Entity)).ToList())
            {
                entry.State = EntityState.Detached;
            }

            done += batch.Length;
            progress?.Invoke(Math.Round((decimal)done / rows.Count, 4));
        }
    }

    private static async Task StageAsync<T>(DbContext context, T entity, Operation operation, List<string> propertiesToExclude) where T : class
    {
        var entry = context.Entry(entity);
        if (operation == Operation.Insert)
        {
            context.Add(entity);
            return;
        }

        if (entry.State != EntityState.Detached)
        {
            if (operation == Operation.Delete)
            {
                context.Remove(entity);
            }
            else
            {
                entry.State = EntityState.Modified;
                propertiesToExclude?.ForEach(name => entry.Property(name).IsModified = false);
            }

            return;
        }

        var keyValues = entry.Metadata.FindPrimaryKey()!.Properties.Select(p => entry.Property(p.Name).CurrentValue).ToArray();
        var existing = keyValues.Any(IsDefault) ? null : await context.FindAsync(entry.Metadata.ClrType, keyValues);
        if (operation == Operation.Delete)
        {
            if (existing is not null)
            {
                context.Remove(existing);
            }
        }
        else if (existing is not null)
        {
            var existingEntry = context.Entry(existing);
            existingEntry.CurrentValues.SetValues(entity);
            propertiesToExclude?.ForEach(name => existingEntry.Property(name).CurrentValue = existingEntry.Property(name).OriginalValue);
        }
        else if (operation != Operation.Update)
        {
            context.Add(entity);
        }
    }

    private static bool IsDefault(object value)
        => value is null || (value.GetType().IsValueType && value.Equals(RuntimeHelpers.GetUninitializedObject(value.GetType())));
}
