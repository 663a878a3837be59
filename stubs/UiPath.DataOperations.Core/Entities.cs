// Stand-in for the maker's data-operations library: entity operations run in an operation context
// that a provider hands out for a data context.
using Microsoft.EntityFrameworkCore;
using UiPath.DataOperations.Core.Model;
using UiPath.Platform.DatabaseOperations.Core.Transactions;

namespace UiPath.DataOperations.Core.Entities
{
    public interface IEntitySchemaProvider
    {
    }

    /// <summary>
    /// The stand-in's entities take their tables and keys from the EF Core model of their context.
    /// </summary>
    public class EntitySchemaProvider : IEntitySchemaProvider
    {
    }

    public interface IEntityOperationContextProvider
    {
        IEntityOperationContext Get(DbContext dbContext);
    }

    /// <summary>
    /// Where entity operations run: the data context, in its current transaction.
    /// </summary>
    public interface IEntityOperationContext
    {
        DbContext DbContext { get; }

        IReadOnlyList<DbMetadata> DbMetadata { get; }

        IUnitOfWorkExecutionStrategy UnitOfWorkExecutionStrategy { get; }
    }
}

namespace UiPath.DataOperations.Core.DataAccess
{
    using UiPath.DataOperations.Core.Entities;

    /// <summary>
    /// Hands out SQL executors for the databases it is given.
    /// </summary>
    public class DefaultDbQueryExecutorProvider
    {
        public DefaultDbQueryExecutorProvider(IEnumerable<DbMetadata> dbMetadata,
            IUnitOfWorkExecutionStrategy unitOfWorkExecutionStrategy, IEntitySchemaProvider entitySchemaProvider)
        {
            DbMetadata = dbMetadata.ToList();
            UnitOfWorkExecutionStrategy = unitOfWorkExecutionStrategy;
            EntitySchemaProvider = entitySchemaProvider;
        }

        public IReadOnlyList<DbMetadata> DbMetadata { get; }

        public IUnitOfWorkExecutionStrategy UnitOfWorkExecutionStrategy { get; }

        public IEntitySchemaProvider EntitySchemaProvider { get; }
    }
}

namespace UiPath.DataOperations.Core.DataAccess.Bulk
{
    public class BulkUpdateOperationOptions
    {
        public BulkUpdateOperationOptions(bool useCurrentTransaction)
        {
            UseCurrentTransaction = useCurrentTransaction;
        }

        /// <summary>
        /// The update runs in the context's open transaction (the stand-in always writes through the
        /// context, which joins it).
        /// </summary>
        public bool UseCurrentTransaction { get; }

        /// <summary>
        /// The columns (property names) written; empty writes every column.
        /// </summary>
        public List<string> UpdateColumns { get; set; } = new List<string>();
    }
}

namespace UiPath.DataOperations.EntityFrameworkCore.Entities
{
    using UiPath.DataOperations.Core.Entities;

    public class EFEntityOperationContextProvider : IEntityOperationContextProvider
    {
        private readonly IUnitOfWorkExecutionStrategy _unitOfWorkExecutionStrategy;
        private readonly IReadOnlyList<DbMetadata> _dbMetadata;

        public EFEntityOperationContextProvider(IEntitySchemaProvider entitySchemaProvider,
            IUnitOfWorkExecutionStrategy unitOfWorkExecutionStrategy, IEnumerable<DbMetadata> dbMetadata)
        {
            _unitOfWorkExecutionStrategy = unitOfWorkExecutionStrategy;
            _dbMetadata = dbMetadata.ToList();
        }

        public IEntityOperationContext Get(DbContext dbContext)
            => new EFEntityOperationContext(dbContext, _dbMetadata, _unitOfWorkExecutionStrategy);

        private sealed class EFEntityOperationContext : IEntityOperationContext
        {
            public EFEntityOperationContext(DbContext dbContext, IReadOnlyList<DbMetadata> dbMetadata,
                IUnitOfWorkExecutionStrategy unitOfWorkExecutionStrategy)
            {
                DbContext = dbContext;
                DbMetadata = dbMetadata;
                UnitOfWorkExecutionStrategy = unitOfWorkExecutionStrategy;
            }

            public DbContext DbContext { get; }

            public IReadOnlyList<DbMetadata> DbMetadata { get; }

            public IUnitOfWorkExecutionStrategy UnitOfWorkExecutionStrategy { get; }
        }
    }
}
