// Stand-in for the maker's data-operations library (its SQL Server part): key-set table-valued
// parameters, and the bulk update of chosen columns, written here through the entity operation
// context's EF Core context so that it runs on any provider.
using System.Data;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using UiPath.DataOperations.Core.DataAccess.Bulk;
using UiPath.DataOperations.Core.Entities;

namespace UiPath.DataOperations.SqlClient.Tvps
{
    public static class TvpParameter
    {
        /// <summary>
        /// A structured parameter of the table type [schema].[name] holding one "Key" row per key.
        /// </summary>
        public static SqlParameter CreateKeysCollectionParameter<TKey>(string parameterName, IEnumerable<TKey> keys,
            string structuredTypeSchema = "dbo", string structuredTypeName = null)
        {
            var table = new DataTable();
            table.Columns.Add("Key", typeof(TKey));
            foreach (var key in keys)
            {
                table.Rows.Add(key);
            }

            return new SqlParameter(parameterName, SqlDbType.Structured)
            {
                TypeName = $"[{structuredTypeSchema}].[{structuredTypeName}]",
                Value = table,
            };
        }
    }
}

namespace UiPath.DataOperations.SqlClient.DataAccess.Bulk.Extensions
{
    public static class EntityOperationContextBulkExtensions
    {
        /// <summary>
        /// Writes the option's columns (all columns when none are named) of each entity to its row,
        /// found by its key, in one save; the change tracker is left as it was found.
        /// </summary>
        public static async Task BulkUpdateAsync<TEntity, TKey>(this IEntityOperationContext context,
            IEnumerable<TEntity> entities, BulkUpdateOperationOptions options, CancellationToken cancellationToken = default)
            where TEntity : class
        {
            var dbContext = context.DbContext;
            var columns = options?.UpdateColumns ?? new List<string>();
            var trackedBefore = dbContext.ChangeTracker.Entries().Select(e => e.Entity).ToHashSet(ReferenceEqualityComparer.Instance);
            foreach (var entity in entities)
            {
                var entry = dbContext.Entry(entity);
                if (entry.State == EntityState.Detached)
                {
                    dbContext.Set<TEntity>().Attach(entity);
                }

                if (columns.Count == 0)
                {
                    entry.State = EntityState.Modified;
                    continue;
                }

                foreach (var column in columns)
                {
                    entry.Property(column).IsModified = true;
                }
            }

            await dbContext.SaveChangesAsync(cancellationToken);
            foreach (var entry in dbContext.ChangeTracker.Entries().Where(e => !trackedBefore.Contains(e.Entity)).ToList())
            {
                entry.State = EntityState.Detached;
            }
        }
    }
}
