// Stand-in for the application framework's EF6 integration: the context provider contract and
// the repository over a context's set.
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;

namespace Abp.EntityFramework
{
    /// <summary>
    /// Hands out the context of the current unit of work.
    /// </summary>
    public interface IDbContextProvider<out TDbContext>
        where TDbContext : DbContext
    {
        TDbContext GetDbContext();
    }

    public static class DbContextProviderExtensions
    {
        /// <summary>
        /// The context of the current unit of work, for asynchronous callers.
        /// </summary>
        public static Task<TDbContext> GetDbContextAsync<TDbContext>(this IDbContextProvider<TDbContext> provider)
            where TDbContext : DbContext
            => Task.FromResult(provider.GetDbContext());
    }

    /// <summary>
    /// Always hands out the one context it was given (for work outside a unit of work).
    /// </summary>
    public sealed class SimpleDbContextProvider<TDbContext> : IDbContextProvider<TDbContext>
        where TDbContext : DbContext
    {
        public SimpleDbContextProvider(TDbContext dbContext)
        {
            DbContext = dbContext;
        }

        public TDbContext DbContext { get; }

        public TDbContext GetDbContext() => DbContext;
    }
}

namespace Abp.EntityFramework.Repositories
{
    public class EfRepositoryBase<TDbContext, TEntity, TPrimaryKey> : AbpRepositoryBase<TEntity, TPrimaryKey>
        where TDbContext : DbContext
        where TEntity : class, IEntity<TPrimaryKey>
    {
        private readonly IDbContextProvider<TDbContext> _dbContextProvider;

        public EfRepositoryBase(IDbContextProvider<TDbContext> dbContextProvider)
        {
            _dbContextProvider = dbContextProvider;
        }

        public virtual TDbContext Context => _dbContextProvider.GetDbContext();

        public virtual DbSet<TEntity> Table => Context.Set<TEntity>();

        public override IQueryable<TEntity> GetAll() => Table;

        public override IQueryable<TEntity> GetAllIncluding(params System.Linq.Expressions.Expression<Func<TEntity, object>>[] propertySelectors)
        {
            IQueryable<TEntity> query = Table;
            foreach (var selector in propertySelectors ?? Array.Empty<System.Linq.Expressions.Expression<Func<TEntity, object>>>())
            {
                query = query.Include(selector);
            }

            return query;
        }

        public override Task<IQueryable<TEntity>> GetAllAsync() => Task.FromResult(GetAll());

        public override Task<List<TEntity>> GetAllListAsync() => GetAll().ToListAsync();

        public override TEntity Insert(TEntity entity) => Table.Add(entity);

        public override Task<TEntity> InsertAsync(TEntity entity) => Task.FromResult(Table.Add(entity));

        public override TPrimaryKey InsertAndGetId(TEntity entity)
        {
            entity = Insert(entity);
            if (entity.IsTransient())
            {
                Context.SaveChanges();
            }

            return entity.Id;
        }

        public override async Task<TPrimaryKey> InsertAndGetIdAsync(TEntity entity)
        {
            entity = await InsertAsync(entity);
            if (entity.IsTransient())
            {
                await Context.SaveChangesAsync();
            }

            return entity.Id;
        }

        public override TEntity Update(TEntity entity)
        {
            AttachIfNot(entity);
            Context.Entry(entity).State = EntityState.Modified;
            return entity;
        }

        public override Task<TEntity> UpdateAsync(TEntity entity) => Task.FromResult(Update(entity));

        public override void Delete(TEntity entity)
        {
            AttachIfNot(entity);
            Table.Remove(entity);
        }

        public override void Delete(TPrimaryKey id)
        {
            var entity = Table.Local.FirstOrDefault(e => EqualityComparer<TPrimaryKey>.Default.Equals(e.Id, id))
                         ?? FirstOrDefault(id);
            if (entity != null)
            {
                Delete(entity);
            }
        }

        protected virtual void AttachIfNot(TEntity entity)
        {
            if (!Table.Local.Contains(entity))
            {
                Table.Attach(entity);
            }
        }
    }
}
