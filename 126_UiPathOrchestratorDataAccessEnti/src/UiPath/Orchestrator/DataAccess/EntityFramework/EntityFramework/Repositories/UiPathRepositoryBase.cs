/*
 * Extends the ABP Entity Framework repository so that queries are untracked unless asked
 * otherwise. GetAll and the find methods all go through GetQuery, which adds eager-loaded paths
 * and AsNoTracking. GetAsync turns a missing row into NotFoundException, and the insert overrides
 * turn duplicate-key errors into UniquenessViolationException.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using Abp.EntityFramework;
using Abp.EntityFramework.Repositories;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Providers;
using UiPath.Orchestrator.DataAccess.Common;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.Repositories
{
    /// <inheritdoc/>
    public partial class UiPathRepositoryBase<TDbContext, TEntity, TPrimaryKey> : EfRepositoryBase<TDbContext, TEntity, TPrimaryKey>, IUiPathRepositoryBase<TEntity, TPrimaryKey>
        where TDbContext : DbContext
        where TEntity : class, IEntity<TPrimaryKey>
    {
        public UiPathRepositoryBase(IDbContextProvider<TDbContext> dbContextProvider)
            : base(dbContextProvider)
        {
        }

        /// <summary>
        /// Entities from GetAll are not tracked, so SaveChanges does not see changes made to them
        /// unless they are attached, for example with AttachToCurrentContext.
        /// </summary>
        public override IQueryable<TEntity> GetAll()
        {
            return GetQuery(); // Disables change tracking by default
        }

        public void SaveChanges()
        {
            Context.SaveChanges();
        }

        /// <summary>
        /// These two helpers run any caller-built query with the caller's token, not with
        /// UiCancellationTokenProvider.Current as the methods below do.
        /// </summary>
        public Task<List<T>> ExecuteQueryAsync<T>(IQueryable<T> q, System.Threading.CancellationToken cancellationToken) => q.ToListAsync(cancellationToken);

        public Task<int> GetCountAsync<T>(IQueryable<T> q, System.Threading.CancellationToken cancellationToken) => q.CountAsync(cancellationToken);

        /// <summary>
        /// Projects to Id before ToListAsync, so only keys are fetched; the include paths and
        /// tracking flag still pass through to GetQuery.
        /// </summary>
        public async Task<IList<TPrimaryKey>> FindIdsAsync(Expression<Func<TEntity, bool>> predicate, string[] includedPaths, bool noTracking)
        {
            return await GetQueryWithPredicate(predicate, includedPaths, noTracking)
                .Select(x => x.Id)
                .ToListAsync(UiCancellationTokenProvider.Current);
        }

        public virtual IQueryable<TEntity> GetQuery(string[] includedPaths = null, bool noTracking = true)
        {
            // base.GetAll is needed here, because this class's GetAll calls GetQuery and would
            // recurse.
            IQueryable<TEntity> set = base.GetAll();

            // A null array skips eager loading; otherwise each path is added with Include, in
            // array order.
            if (includedPaths != null)
            {
                foreach (var path in includedPaths)
                {
                    set = set.Include(path);
                }
            }

            if (noTracking)
            {
                set = set.AsNoTracking();
            }

            return set;
        }

        /// <summary>
        /// Filters with the base class's id equality expression and throws NotFoundException
        /// instead of returning null.
        /// </summary>
        public async Task<TEntity> GetAsync(TPrimaryKey id, string[] includedPaths, bool noTracking)
        {
            var entity = await GetQuery(includedPaths, noTracking)
                                .FirstOrDefaultAsync(CreateEqualityExpressionForId(id), UiCancellationTokenProvider.Current);

            if (entity == null)
            {
                throw new NotFoundException(typeof(TEntity));
            }

            return entity;
        }

        public async Task<IEnumerable<TEntity>> FindAsync(Expression<Func<TEntity, bool>> predicate, string[] includedPaths, bool noTracking)
        {
            return await GetQueryWithPredicate(predicate, includedPaths, noTracking).ToListAsync(UiCancellationTokenProvider.Current);
        }

        /// <summary>
        /// Only exceptions that IsDuplicateKeyException recognises are wrapped, keeping the
        /// message, the entity and the original exception as inner. Any other exception propagates
        /// unchanged.
        /// </summary>
        public override async Task<TPrimaryKey> InsertAndGetIdAsync(TEntity entity)
        {
            try
            {
                return await base.InsertAndGetIdAsync(entity);
            }
            catch (Exception ex) when (ex.IsDuplicateKeyException())
            {
                throw new UniquenessViolationException(ex.Message, entity, ex);
            }
        }

        /// <summary>
        /// Applies the same duplicate-key wrapping as the async overload.
        /// </summary>
        public override TPrimaryKey InsertAndGetId(TEntity entity)
        {
            try
            {
                return base.InsertAndGetId(entity);
            }
            catch (Exception ex) when (ex.IsDuplicateKeyException())
            {
                throw new UniquenessViolationException(ex.Message, entity, ex);
            }
        }

        /// <summary>
        /// Adds the entities to the context as Unchanged. Their current values are not written
        /// back, but changes made to them afterwards are saved by SaveChanges.
        /// </summary>
        public void AttachToCurrentContext<T>(IEnumerable<T> entities)
            where T : class
        {
            Context.AttachRange(entities, EntityState.Unchanged);
        }

        /// <summary>
        /// Shared by FindAsync and FindIdsAsync; the predicate is applied after the includes and
        /// AsNoTracking.
        /// </summary>
        private IQueryable<TEntity> GetQueryWithPredicate(Expression<Func<TEntity, bool>> predicate, string[] includedPaths, bool noTracking)
        {
            return GetQuery(includedPaths, noTracking).Where(predicate);
        }
    }
}
