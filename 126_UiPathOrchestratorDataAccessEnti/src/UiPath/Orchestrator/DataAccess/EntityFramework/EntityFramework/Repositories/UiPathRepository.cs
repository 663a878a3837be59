using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using Abp.Domain.Uow;
using Abp.EntityFramework;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.DataAccess.EntityFramework.Util.SqlOperations;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.Repositories
{
    /// <summary>
    /// Repository of the orchestrator's entities keyed by a long id, over the orchestrator's
    /// context; it also clears folders of its entities in batches.
    /// </summary>
    public class UiPathRepository<TEntity> : UiPathRepositoryBase<UiPathDbContext, TEntity, long>, IUiPathRepository<TEntity>
        where TEntity : class, IEntity<long>
    {
        public UiPathRepository(IDbContextProvider<UiPathDbContext> dbContextProvider)
            : base(dbContextProvider)
        {
        }

        public virtual Task DeleteFromFoldersAsync(IUnitOfWorkManager unitOfWorkManager, IEnumerable<long> organizationUnitIds, int batchSize)
        {
            return new DeleteFromFoldersOperation<TEntity, long>(Context, unitOfWorkManager, batchSize).ExecuteAsync(organizationUnitIds);
        }

        public virtual Task SoftDeleteFromFoldersAsync(IUnitOfWorkManager unitOfWorkManager, IEnumerable<long> organizationUnitIds, IEnumerable<(Type type, string organizationUnitIdPath)> childEntities, int batchSize)
        {
            return new SoftDeleteFromFoldersOperation<TEntity, long>(Context, unitOfWorkManager, batchSize).ExecuteAsync(organizationUnitIds, childEntities);
        }

        /// <summary>
        /// The live (not soft-deleted) entities of the folders.
        /// </summary>
        public virtual Task<int> GetCountByFoldersAsync(IEnumerable<long> organizationUnitIds)
        {
            return new GetCountByFoldersOperation<TEntity, long>(Context).ExecuteAsync(organizationUnitIds);
        }
    }
}

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.Repositories
{
    /// <summary>
    /// Repository of the orchestrator's entities of any key type, over the orchestrator's context.
    /// </summary>
    public class UiPathRepository<TEntity, TPrimaryKey> : UiPathRepositoryBase<UiPathDbContext, TEntity, TPrimaryKey>, IUiPathRepository<TEntity, TPrimaryKey>
        where TEntity : class, IEntity<TPrimaryKey>
    {
        public UiPathRepository(IDbContextProvider<UiPathDbContext> dbContextProvider)
            : base(dbContextProvider)
        {
        }
    }

    /// <summary>
    /// Repository of the entities keyed by an int id (tenants, editions), as the framework's
    /// default repository type names them.
    /// </summary>
    public class UiPathIntRepository<TEntity> : UiPathRepository<TEntity, int>, Abp.Domain.Repositories.IRepository<TEntity>
        where TEntity : class, IEntity<int>
    {
        public UiPathIntRepository(IDbContextProvider<UiPathDbContext> dbContextProvider)
            : base(dbContextProvider)
        {
        }
    }
}
