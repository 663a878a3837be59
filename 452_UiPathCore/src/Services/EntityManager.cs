/*
 * Generic domain service that wraps a single repository. It gives derived managers create, update,
 * delete, lookup and counting operations. By default, lookups ask the repository for non-tracked
 * results, and callers can pass navigation paths to load eagerly. Derived managers override the
 * virtual members to add checks before calling the base behaviour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using Abp.Localization;
using Abp.UI;
using UiPath.Core.Interfaces.Repositories;

namespace UiPath.Core.Services
{
    /// <summary>
    /// Base class for any entity manager
    /// </summary>
    /// <typeparam name="T">Entity type</typeparam>
    public class EntityManager<T> : DomainServiceBase where T : class, IEntity<long>
    {
        /// <summary>
        /// Protected so that derived managers can run their own queries on the same repository.
        /// </summary>
        protected readonly IUiPathRepository<T> mainRepo;

        public EntityManager(IUiPathRepository<T> mainRepo)
        {
            this.mainRepo = mainRepo;
            // Points the inherited L() lookups at the application's localization source, so
            // derived managers can resolve their error texts.
            LocalizationSourceName = UiPathConsts.LocalizationSourceName;
        }

        public virtual async Task<long> CreateAsync(T entity)
        {
            return await mainRepo.InsertAndGetIdAsync(entity);
        }

        public virtual async Task UpdateAsync(T entity)
        {
            await mainRepo.UpdateAsync(entity);
        }

        public virtual async Task DeleteAsync(long id)
        {
            await mainRepo.DeleteAsync(id);
        }

        /// <summary>
        /// includedPaths names the navigation properties to load. When noTracking is true, the
        /// entity is read without change tracking.
        /// </summary>
        public virtual async Task<T> GetInstanceAsync(long id, string[] includedPaths = null, bool noTracking = true)
        {
            return await mainRepo.GetAsync(id, includedPaths, noTracking);
        }

        public virtual T GetInstance(Expression<Func<T, bool>> predicate, string[] includedPaths = null,
                                     bool noTracking = true)
        {
            IQueryable<T> q = mainRepo.GetQuery(includedPaths, noTracking);

            // When no predicate is given, the first row of the query is returned. An empty table
            // gives the type's default, which is null here.
            return predicate != null
                       ? q.FirstOrDefault(predicate)
                       : q.FirstOrDefault();
        }

        /// <summary>
        /// Returns a deferred query. Callers can filter it further, then run it through
        /// ExecuteQueryAsync.
        /// </summary>
        public virtual IQueryable<T> FindAll(string[] includePaths = null, bool noTracking = true)
        {
            return mainRepo.GetQuery(includePaths, noTracking);
        } 

        public async Task<long> CountAsync()
        {
            return await mainRepo.CountAsync();
        }

        public async Task<List<T>> ExecuteQueryAsync(IQueryable<T> q)
        {
            return await mainRepo.ExecuteQueryAsync(q);
        }
    }
}
