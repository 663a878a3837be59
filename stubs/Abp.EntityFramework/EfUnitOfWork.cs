// Stand-in for the application framework's EF6 integration: its module, the unit of work that
// creates one context per context type and connection string, applies the unit's filters and
// tenant to them and saves and commits them on completion, and the context provider that hands
// out the current unit's context.
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.Configuration.Startup;
using Abp.Modules;
using Abp.MultiTenancy;
using EntityFramework.DynamicFilters;

namespace Abp.EntityFramework
{
    [DependsOn(typeof(AbpKernelModule))]
    public class AbpEntityFrameworkModule : AbpModule
    {
        public override void PreInitialize()
        {
            Configuration.ReplaceService<IUnitOfWork, EfUnitOfWork>(DependencyLifeStyle.Transient);
        }

        public override void Initialize()
        {
            IocManager.Register(typeof(IDbContextProvider<>), typeof(UnitOfWorkDbContextProvider<>), DependencyLifeStyle.Transient);
        }
    }

    public class EfUnitOfWork : UnitOfWorkBase
    {
        private readonly Dictionary<string, DbContext> _activeDbContexts = new Dictionary<string, DbContext>();
        private readonly List<DbContextTransaction> _transactions = new List<DbContextTransaction>();
        private readonly IIocResolver _iocResolver;

        public EfUnitOfWork(
            IIocResolver iocResolver,
            IConnectionStringResolver connectionStringResolver,
            IUnitOfWorkDefaultOptions defaultOptions,
            IUnitOfWorkFilterExecuter filterExecuter)
            : base(connectionStringResolver, defaultOptions, filterExecuter)
        {
            _iocResolver = iocResolver;
        }

        public virtual TDbContext GetOrCreateDbContext<TDbContext>(MultiTenancySides? multiTenancySide = null)
            where TDbContext : DbContext
        {
            var args = new ConnectionStringResolveArgs(multiTenancySide) { ["DbContextType"] = typeof(TDbContext) };
            var connectionString = ResolveConnectionString(args);
            var key = typeof(TDbContext).FullName + "#" + connectionString;
            if (_activeDbContexts.TryGetValue(key, out var existing))
            {
                return (TDbContext)existing;
            }

            var dbContext = _iocResolver.Resolve<TDbContext>(new { nameOrConnectionString = connectionString });
            (dbContext as AbpDbContext)?.Initialize();
            if (Options.IsTransactional == true)
            {
                _transactions.Add(Options.IsolationLevel.HasValue
                    ? dbContext.Database.BeginTransaction(ToDataIsolationLevel(Options.IsolationLevel.Value))
                    : dbContext.Database.BeginTransaction());
            }

            _activeDbContexts[key] = dbContext;
            return dbContext;
        }

        public IReadOnlyList<DbContext> GetAllActiveDbContexts() => _activeDbContexts.Values.ToList();

        public override void SaveChanges()
        {
            foreach (var dbContext in GetAllActiveDbContexts())
            {
                dbContext.SaveChanges();
            }
        }

        public override async Task SaveChangesAsync()
        {
            foreach (var dbContext in GetAllActiveDbContexts())
            {
                await dbContext.SaveChangesAsync();
            }
        }

        protected override void CompleteUow()
        {
            SaveChanges();
            _transactions.ForEach(transaction => transaction.Commit());
        }

        protected override async Task CompleteUowAsync()
        {
            await SaveChangesAsync();
            _transactions.ForEach(transaction => transaction.Commit());
        }

        protected override void ApplyDisableFilter(string filterName)
        {
            foreach (var dbContext in GetAllActiveDbContexts())
            {
                dbContext.DisableFilter(filterName);
            }
        }

        protected override void ApplyEnableFilter(string filterName)
        {
            foreach (var dbContext in GetAllActiveDbContexts())
            {
                dbContext.EnableFilter(filterName);
            }
        }

        protected override void ApplyFilterParameterValue(string filterName, string parameterName, object value)
        {
            foreach (var dbContext in GetAllActiveDbContexts())
            {
                dbContext.SetFilterGlobalParameterValue(filterName, parameterName, value);
            }
        }

        protected override void DisposeUow()
        {
            // Transactions not committed roll back as they are disposed.
            _transactions.ForEach(transaction => transaction.Dispose());
            foreach (var dbContext in GetAllActiveDbContexts())
            {
                _iocResolver.Release(dbContext);
                dbContext.Dispose();
            }

            _transactions.Clear();
            _activeDbContexts.Clear();
        }

        private static System.Data.IsolationLevel ToDataIsolationLevel(System.Transactions.IsolationLevel level)
            => Enum.Parse<System.Data.IsolationLevel>(level.ToString());
    }

    /// <summary>
    /// The context of the current unit of work; there is none outside a unit of work.
    /// </summary>
    public class UnitOfWorkDbContextProvider<TDbContext> : IDbContextProvider<TDbContext>
        where TDbContext : DbContext
    {
        private readonly ICurrentUnitOfWorkProvider _currentUnitOfWorkProvider;

        public UnitOfWorkDbContextProvider(ICurrentUnitOfWorkProvider currentUnitOfWorkProvider)
        {
            _currentUnitOfWorkProvider = currentUnitOfWorkProvider;
        }

        public TDbContext GetDbContext()
        {
            var unitOfWork = _currentUnitOfWorkProvider.Current as EfUnitOfWork
                ?? throw new AbpException("A DbContext can only be used inside a unit of work.");
            return unitOfWork.GetOrCreateDbContext<TDbContext>();
        }
    }
}
