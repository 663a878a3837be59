using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Abp.Domain.Repositories;
using UiPath.Core.Interfaces.Repositories;

namespace Enterprise.Tests.P452
{
    /// <summary>
    /// Test helper: a repository over a list; a new entity without an id gets the next number or a
    /// new GUID.
    /// </summary>
    public class InMemoryRepository<TEntity, TKey> : IUiPathRepository<TEntity, TKey> where TEntity : class, IEntity<TKey>
    {
        public readonly List<TEntity> Items = new List<TEntity>();

        public IQueryable<TEntity> GetAll() => Items.ToList().AsQueryable();
        public IQueryable<TEntity> GetAllIncluding(params Expression<Func<TEntity, object>>[] propertySelectors) => GetAll();
        public List<TEntity> GetAllList() => GetAll().ToList();
        public Task<List<TEntity>> GetAllListAsync() => Task.FromResult(GetAllList());
        public List<TEntity> GetAllList(Expression<Func<TEntity, bool>> predicate) => GetAll().Where(predicate).ToList();
        public Task<List<TEntity>> GetAllListAsync(Expression<Func<TEntity, bool>> predicate) => Task.FromResult(GetAllList(predicate));
        public TEntity Get(TKey id) => FirstOrDefault(id) ?? throw new InvalidOperationException("No entity " + id);
        public Task<TEntity> GetAsync(TKey id) => Task.FromResult(Get(id));
        public TEntity FirstOrDefault(TKey id) => Items.FirstOrDefault(e => e.Id.Equals(id));
        public Task<TEntity> FirstOrDefaultAsync(TKey id) => Task.FromResult(FirstOrDefault(id));
        public TEntity FirstOrDefault(Expression<Func<TEntity, bool>> predicate) => GetAll().FirstOrDefault(predicate);
        public Task<TEntity> FirstOrDefaultAsync(Expression<Func<TEntity, bool>> predicate) => Task.FromResult(FirstOrDefault(predicate));

        public TEntity Insert(TEntity entity)
        {
            if (EqualityComparer<TKey>.Default.Equals(entity.Id, default(TKey)))
                entity.Id = typeof(TKey) == typeof(Guid) ? (TKey)(object)Guid.NewGuid()
                    : (TKey)Convert.ChangeType(Items.Count + 1, typeof(TKey));
            // The data layer stamps the creation time, as the framework's auditing does.
            if (entity is IHasCreationTime audited && audited.CreationTime == default(DateTime))
                audited.CreationTime = Abp.Timing.Clock.Now;
            Items.Add(entity);
            return entity;
        }

        public Task<TEntity> InsertAsync(TEntity entity) => Task.FromResult(Insert(entity));
        public TKey InsertAndGetId(TEntity entity) => Insert(entity).Id;
        public Task<TKey> InsertAndGetIdAsync(TEntity entity) => Task.FromResult(InsertAndGetId(entity));
        public TEntity Update(TEntity entity) => entity;
        public Task<TEntity> UpdateAsync(TEntity entity) => Task.FromResult(entity);
        public void Delete(TEntity entity) => Items.Remove(entity);
        public Task DeleteAsync(TEntity entity) { Delete(entity); return Task.FromResult(0); }
        public void Delete(TKey id) => Items.RemoveAll(e => e.Id.Equals(id));
        public Task DeleteAsync(TKey id) { Delete(id); return Task.FromResult(0); }
        public void Delete(Expression<Func<TEntity, bool>> predicate) => Items.RemoveAll(predicate.Compile().Invoke);
        public Task DeleteAsync(Expression<Func<TEntity, bool>> predicate) { Delete(predicate); return Task.FromResult(0); }
        public int Count() => Items.Count;
        public Task<int> CountAsync() => Task.FromResult(Count());
        public int Count(Expression<Func<TEntity, bool>> predicate) => GetAll().Count(predicate);
        public Task<int> CountAsync(Expression<Func<TEntity, bool>> predicate) => Task.FromResult(Count(predicate));

        public IQueryable<TEntity> GetQuery(string[] includedPaths = null, bool noTracking = true) => GetAll();
        public TEntity Get(TKey id, string[] includePaths, bool noTracking) => Get(id);
        public TEntity Get<TProperty>(TKey id, Expression<Func<TEntity, TProperty>> includePath) => Get(id);
        public Task<TEntity> GetAsync(TKey id, string[] includedPaths, bool noTracking = true) => GetAsync(id);
        public Task<IEnumerable<TEntity>> FindAsync(Expression<Func<TEntity, bool>> predicate, string[] includedPaths, bool noTracking)
            => Task.FromResult<IEnumerable<TEntity>>(GetAllList(predicate));
        public void BatchInsert(IEnumerable<TEntity> entities) { foreach (var entity in entities) Insert(entity); }
        public Task<List<TEntity>> ExecuteQueryAsync(IQueryable<TEntity> q) => Task.FromResult(q.ToList());
    }

    public class InMemoryRepository<TEntity> : InMemoryRepository<TEntity, long>, IUiPathRepository<TEntity> where TEntity : class, IEntity<long>
    {
    }

    public class InMemoryIntRepository<TEntity> : InMemoryRepository<TEntity, int>, IRepository<TEntity> where TEntity : class, IEntity<int>
    {
    }
}
