using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using UiPath.Orchestrator.Core.Interfaces.Model;

namespace UiPath.Orchestrator.Core.Interfaces.Repositories
{
    /// <summary>
    /// Repository of the orchestrator's entities: the framework's repository with queries that
    /// include navigation paths and skip change tracking, and bulk statements.
    /// </summary>
    public interface IUiPathRepositoryBase<TEntity, TPrimaryKey> : IRepository<TEntity, TPrimaryKey> where TEntity : class, IEntity<TPrimaryKey>
    {
        /// <summary>
        /// The entities with the given navigation paths included; with disableGlobalFilter the
        /// query also sees the rows that the unit of work's data filters hide.
        /// </summary>
        IQueryable<TEntity> GetQuery(string[] includedPaths = null, bool noTracking = true, bool disableGlobalFilter = false);

        /// <summary>
        /// The entity with the id; throws NotFoundException when there is none.
        /// </summary>
        Task<TEntity> GetAsync(TPrimaryKey id, string[] includedPaths, bool noTracking = true);

        /// <summary>
        /// Inserts the entities in batches and returns them as inserted (with their generated ids
        /// when the options say so).
        /// </summary>
        Task<IEnumerable<TEntity>> BulkInsertAsync(IEnumerable<TEntity> entities, BulkInsertOperationOptions options = null);

        /// <summary>
        /// Marks the entities deleted in one statement; isAudited also records who deleted them and
        /// when, triggerEvents raises the entity deleted events.
        /// </summary>
        Task BulkUpdateAsync(IEnumerable<TEntity> entities, BulkUpdateOperationOptions options);

        Task BulkSoftDeleteAsync(IEnumerable<TEntity> entities, bool isAudited = true, bool triggerEvents = false);

        /// <summary>
        /// Deletes the entities in one statement.
        /// </summary>
        Task BulkDeleteAsync(IEnumerable<TEntity> entities);

        /// <summary>
        /// Deletes the tenant's rows of another entity (whatever filters are on).
        /// </summary>
        Task DeleteByTenantIdAsync<TRow, TRowKey>(int tenantId) where TRow : class, IEntity<TRowKey>, Abp.Domain.Entities.IMayHaveTenant;

        /// <summary>
        /// Marks the tenant's rows of another entity deleted.
        /// </summary>
        Task SoftDeleteByTenantIdAsync<TRow, TRowKey>(int tenantId) where TRow : class, IEntity<TRowKey>, Abp.Domain.Entities.IMayHaveTenant, Abp.Domain.Entities.Auditing.IDeletionAudited;

        /// <summary>
        /// Makes entities written by a bulk operation known to the unit of work as unchanged.
        /// </summary>
        void AttachToCurrentContext<TAttached>(IEnumerable<TAttached> entities) where TAttached : class;
    }

    public interface IUiPathRepository<TEntity, TPrimaryKey> : IUiPathRepositoryBase<TEntity, TPrimaryKey> where TEntity : class, IEntity<TPrimaryKey>
    {
    }

    /// <summary>
    /// Repository of the orchestrator's entities, keyed by a long id.
    /// </summary>
    public interface IUiPathRepository<TEntity> : IUiPathRepository<TEntity, long> where TEntity : class, IEntity<long>
    {
    }
}
