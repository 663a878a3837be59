using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Entities.Auditing;
using EntityFramework.DynamicFilters;
using UiPath.Orchestrator.Core.Interfaces.Model;
using UiPath.Orchestrator.DataAccess.Common.Abstractions;
using UiPath.Orchestrator.DataAccess.EntityFramework.Util.SqlOperations;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.Repositories
{
    /// <summary>
    /// The repository's bulk statements, run through the SQL operations on the repository's
    /// context (which must be a bulk operation context), and its unfiltered query.
    /// </summary>
    public partial class UiPathRepositoryBase<TDbContext, TEntity, TPrimaryKey>
    {
        /// <summary>
        /// The data filters of EF6 apply to the whole context, so disableGlobalFilter turns them off
        /// for the rest of the context's unit of work.
        /// </summary>
        public IQueryable<TEntity> GetQuery(string[] includedPaths, bool noTracking, bool disableGlobalFilter)
        {
            if (disableGlobalFilter)
            {
                Context.DisableAllFilters();
            }

            return GetQuery(includedPaths, noTracking);
        }

        public Task<IEnumerable<TEntity>> BulkInsertAsync(IEnumerable<TEntity> entities, BulkInsertOperationOptions options = null)
        {
            return new BulkInsertOperationWithValues<TEntity>(BulkContext, options).ExecuteAsync(entities);
        }

        public Task BulkUpdateAsync(IEnumerable<TEntity> entities, BulkUpdateOperationOptions options)
        {
            return new BulkUpdateOperation<TEntity, TPrimaryKey>(BulkContext, options).ExecuteAsync(entities);
        }

        public Task BulkSoftDeleteAsync(IEnumerable<TEntity> entities, bool isAudited = true, bool triggerEvents = false)
        {
            if (!typeof(IDeletionAudited).IsAssignableFrom(typeof(TEntity)))
            {
                throw new InvalidOperationException($"{typeof(TEntity).Name} has no deletion audit columns to soft delete with.");
            }

            // The operation asks for the deletion audit columns, which TEntity has but does not declare.
            var operationType = typeof(BulkSoftDeleteOperation<,>).MakeGenericType(typeof(TEntity), typeof(TPrimaryKey));
            dynamic operation = Activator.CreateInstance(operationType, BulkContext, isAudited, triggerEvents);
            return (Task)operation.ExecuteAsync((dynamic)entities);
        }

        public Task BulkDeleteAsync(IEnumerable<TEntity> entities)
        {
            return new BulkDeleteOperation<TEntity, TPrimaryKey>(BulkContext).ExecuteAsync(entities);
        }

        public async Task DeleteByTenantIdAsync<T, TKey>(int tenantId) where T : class, Abp.Domain.Entities.IEntity<TKey>, Abp.Domain.Entities.IMayHaveTenant
        {
            var rows = await TenantRowsAsync<T>(tenantId);
            await new BulkDeleteOperation<T, TKey>(BulkContext).ExecuteAsync(rows);
        }

        public async Task SoftDeleteByTenantIdAsync<T, TKey>(int tenantId) where T : class, Abp.Domain.Entities.IEntity<TKey>, Abp.Domain.Entities.IMayHaveTenant, IDeletionAudited
        {
            var rows = await TenantRowsAsync<T>(tenantId);
            await new BulkSoftDeleteOperation<T, TKey>(BulkContext).ExecuteAsync(rows);
        }

        private Task<List<T>> TenantRowsAsync<T>(int tenantId) where T : class, Abp.Domain.Entities.IMayHaveTenant
        {
            Context.DisableAllFilters();
            return System.Data.Entity.QueryableExtensions.ToListAsync(Context.Set<T>().AsNoTracking().Where(x => x.TenantId == tenantId));
        }

        private IBulkOperationContext BulkContext => Context as IBulkOperationContext
            ?? throw new InvalidOperationException($"{typeof(TDbContext).Name} does not run bulk operations.");
    }
}
