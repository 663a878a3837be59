/*
 * Declares the repository contracts built on ABP's IRepository. The generic one adds loading with
 * include paths, tracking control, batch insert and execution of a prepared query. A second
 * variant fixes the key to long, and a third serves tenants. Each also extends
 * ITransientDependency, which ABP's convention registration uses to resolve a new instance per
 * injection.
 */
using Abp.Dependency;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace UiPath.Core.Interfaces.Repositories
{
    #region IUiPathRepository hierarchy

    public interface IUiPathRepository<TEntity, TPrimaryKey> : IRepository<TEntity, TPrimaryKey>, ITransientDependency where TEntity : class, IEntity<TPrimaryKey>
    {
        /// <summary>
        /// Both parameters are optional, so a call with no arguments means no include paths and
        /// noTracking set to true.
        /// </summary>
        IQueryable<TEntity> GetQuery(string[] includedPaths = null, bool noTracking = true);
        TEntity Get(TPrimaryKey id, string[] includePaths, bool noTracking);
        TEntity Get<TProperty>(TPrimaryKey id, Expression<Func<TEntity, TProperty>> includePath);
        Task<TEntity> GetAsync(TPrimaryKey id, string[] includedPaths, bool noTracking = true);
        Task<IEnumerable<TEntity>> FindAsync(Expression<Func<TEntity, bool>> predicate, string[] includedPaths, bool noTracking);
        void BatchInsert(IEnumerable<TEntity> entities);

        Task<List<TEntity>> ExecuteQueryAsync(IQueryable<TEntity> q);
    }

    /// <summary>
    /// The repository of an entity keyed by a long id.
    /// </summary>
    public interface IUiPathRepository<TEntity> : IUiPathRepository<TEntity, long> where TEntity : class, IEntity<long>
    {
    }

    public interface IUiTenantRepository : IRepository<Core.Model.MultiTenancy.UiTenant>, ITransientDependency
    {
        void AddRoles(int tenantId);
    }

    #endregion
}
