// Stand-in for the application framework's repositories, unit of work and domain services (not
// served for .NET Framework). The data layer that implements the repositories lives in the program.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Transactions;
using Abp.Domain.Entities;

namespace Abp.Domain.Repositories
{
    public interface IRepository : Dependency.ITransientDependency { }

    public interface IRepository<TEntity, TPrimaryKey> : IRepository where TEntity : class, IEntity<TPrimaryKey>
    {
        IQueryable<TEntity> GetAll();
        IQueryable<TEntity> GetAllIncluding(params Expression<Func<TEntity, object>>[] propertySelectors);
        List<TEntity> GetAllList();
        Task<List<TEntity>> GetAllListAsync();
        List<TEntity> GetAllList(Expression<Func<TEntity, bool>> predicate);
        Task<List<TEntity>> GetAllListAsync(Expression<Func<TEntity, bool>> predicate);
        TEntity Get(TPrimaryKey id);
        Task<TEntity> GetAsync(TPrimaryKey id);
        TEntity FirstOrDefault(TPrimaryKey id);
        Task<TEntity> FirstOrDefaultAsync(TPrimaryKey id);
        TEntity FirstOrDefault(Expression<Func<TEntity, bool>> predicate);
        Task<TEntity> FirstOrDefaultAsync(Expression<Func<TEntity, bool>> predicate);
        TEntity Insert(TEntity entity);
        Task<TEntity> InsertAsync(TEntity entity);
        TPrimaryKey InsertAndGetId(TEntity entity);
        Task<TPrimaryKey> InsertAndGetIdAsync(TEntity entity);
        TEntity Update(TEntity entity);
        Task<TEntity> UpdateAsync(TEntity entity);
        void Delete(TEntity entity);
        Task DeleteAsync(TEntity entity);
        void Delete(TPrimaryKey id);
        Task DeleteAsync(TPrimaryKey id);
        void Delete(Expression<Func<TEntity, bool>> predicate);
        Task DeleteAsync(Expression<Func<TEntity, bool>> predicate);
        int Count();
        Task<int> CountAsync();
        int Count(Expression<Func<TEntity, bool>> predicate);
        Task<int> CountAsync(Expression<Func<TEntity, bool>> predicate);
    }

    public interface IRepository<TEntity> : IRepository<TEntity, int> where TEntity : class, IEntity<int> { }
}

namespace Abp.Domain.Uow
{
    public static class AbpDataFilters
    {
        public const string SoftDelete = "SoftDelete";
        public const string MustHaveTenant = "MustHaveTenant";
        public const string MayHaveTenant = "MayHaveTenant";
    }

    public class UnitOfWorkOptions
    {
        public TransactionScopeOption? Scope { get; set; }
        public bool? IsTransactional { get; set; }
    }

    public interface IActiveUnitOfWork
    {
        event EventHandler Completed;
        event EventHandler Disposed;
        UnitOfWorkOptions Options { get; }
        bool IsDisposed { get; }
        void SaveChanges();
        Task SaveChangesAsync();
        IDisposable DisableFilter(params string[] filterNames);
        IDisposable EnableFilter(params string[] filterNames);
        bool IsFilterEnabled(string filterName);
        IDisposable SetTenantId(int? tenantId);
        int? GetTenantId();
    }

    public interface IUnitOfWorkCompleteHandle : IDisposable
    {
        void Complete();
        Task CompleteAsync();
    }

    public interface IUnitOfWork : IActiveUnitOfWork, IUnitOfWorkCompleteHandle
    {
        string Id { get; }
        IUnitOfWork Outer { get; set; }
        void Begin(UnitOfWorkOptions options);
    }

    public interface ICurrentUnitOfWorkProvider
    {
        IUnitOfWork Current { get; set; }
    }

    public interface IUnitOfWorkManager
    {
        IActiveUnitOfWork Current { get; }
        IUnitOfWorkCompleteHandle Begin();
        IUnitOfWorkCompleteHandle Begin(TransactionScopeOption scope);
        IUnitOfWorkCompleteHandle Begin(UnitOfWorkOptions options);
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Interface)]
    public class UnitOfWorkAttribute : Attribute
    {
        public UnitOfWorkAttribute() { }

        public UnitOfWorkAttribute(bool isTransactional) { IsTransactional = isTransactional; }

        public UnitOfWorkAttribute(TransactionScopeOption scope) { Scope = scope; }

        public TransactionScopeOption? Scope { get; set; }
        public bool? IsTransactional { get; private set; }
        public bool IsDisabled { get; set; }
    }

    /// <summary>
    /// A unit of work that keeps its filters and tenant, and raises Completed when completed. The
    /// data layer that saves changes plugs in by overriding the save methods.
    /// </summary>
    public class UnitOfWork : IUnitOfWork
    {
        private readonly HashSet<string> _disabledFilters = new HashSet<string>();
        private int? _tenantId;
        private bool _completed;

        public event EventHandler Completed;
        public event EventHandler Disposed;

        public string Id { get; } = Guid.NewGuid().ToString("N");
        public IUnitOfWork Outer { get; set; }
        public UnitOfWorkOptions Options { get; private set; } = new UnitOfWorkOptions();
        public bool IsDisposed { get; private set; }

        public void Begin(UnitOfWorkOptions options)
        {
            Options = options ?? new UnitOfWorkOptions();
            _tenantId = Outer?.GetTenantId();
        }

        public virtual void SaveChanges() { }

        public virtual Task SaveChangesAsync() => Task.FromResult(0);

        public IDisposable DisableFilter(params string[] filterNames) => ChangeFilters(filterNames, false);

        public IDisposable EnableFilter(params string[] filterNames) => ChangeFilters(filterNames, true);

        private IDisposable ChangeFilters(string[] filterNames, bool enable)
        {
            var changed = filterNames.Where(f => IsFilterEnabled(f) != enable).ToList();
            foreach (var name in changed)
                if (enable) _disabledFilters.Remove(name); else _disabledFilters.Add(name);
            return new DisposeAction(() => { foreach (var name in changed) if (enable) _disabledFilters.Add(name); else _disabledFilters.Remove(name); });
        }

        public bool IsFilterEnabled(string filterName) => !_disabledFilters.Contains(filterName);

        public IDisposable SetTenantId(int? tenantId)
        {
            var old = _tenantId;
            _tenantId = tenantId;
            return new DisposeAction(() => _tenantId = old);
        }

        public int? GetTenantId() => _tenantId;

        public void Complete()
        {
            SaveChanges();
            _completed = true;
            Completed?.Invoke(this, EventArgs.Empty);
        }

        public async Task CompleteAsync()
        {
            await SaveChangesAsync();
            _completed = true;
            Completed?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            if (IsDisposed)
                return;
            IsDisposed = true;
            Disposed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Keeps the current unit of work per logical call; a nested Begin with Required joins the
    /// current one.
    /// </summary>
    public class UnitOfWorkManager : IUnitOfWorkManager, ICurrentUnitOfWorkProvider, Dependency.ITransientDependency
    {
        private static readonly System.Threading.AsyncLocal<IUnitOfWork> CurrentUow = new System.Threading.AsyncLocal<IUnitOfWork>();
        private readonly Func<IUnitOfWork> _factory;

        public UnitOfWorkManager() : this(() => new UnitOfWork()) { }

        public UnitOfWorkManager(Func<IUnitOfWork> factory) { _factory = factory; }

        public IUnitOfWork Current
        {
            get => CurrentUow.Value;
            set => CurrentUow.Value = value;
        }

        IActiveUnitOfWork IUnitOfWorkManager.Current => Current;

        public IUnitOfWorkCompleteHandle Begin() => Begin(new UnitOfWorkOptions());

        public IUnitOfWorkCompleteHandle Begin(TransactionScopeOption scope) => Begin(new UnitOfWorkOptions { Scope = scope });

        public IUnitOfWorkCompleteHandle Begin(UnitOfWorkOptions options)
        {
            var outer = Current;
            if (outer != null && (options.Scope ?? TransactionScopeOption.Required) == TransactionScopeOption.Required)
                return new InnerHandle();
            var uow = _factory();
            uow.Outer = outer;
            uow.Begin(options);
            uow.Disposed += (s, e) => Current = outer;
            Current = uow;
            return uow;
        }

        private sealed class InnerHandle : IUnitOfWorkCompleteHandle
        {
            public void Complete() { }
            public Task CompleteAsync() => Task.FromResult(0);
            public void Dispose() { }
        }
    }

    internal sealed class DisposeAction : IDisposable
    {
        private Action _action;

        public DisposeAction(Action action) { _action = action; }

        public void Dispose()
        {
            _action?.Invoke();
            _action = null;
        }
    }
}

namespace Abp.Domain.Services
{
    using Abp.Configuration;
    using Abp.Domain.Uow;
    using Abp.Localization;
    using Castle.Core.Logging;

    public interface IDomainService : Dependency.ITransientDependency { }

    public abstract class DomainService : IDomainService
    {
        private IUnitOfWorkManager _unitOfWorkManager;

        protected DomainService()
        {
            Logger = NullLogger.Instance;
            LocalizationManager = NullLocalizationManager.Instance;
        }

        public ILogger Logger { protected get; set; }

        public ISettingManager SettingManager { get; set; }

        public ILocalizationManager LocalizationManager { get; set; }

        public IUnitOfWorkManager UnitOfWorkManager
        {
            get => _unitOfWorkManager ?? throw new AbpException("Must set UnitOfWorkManager before use it.");
            set => _unitOfWorkManager = value;
        }

        protected IActiveUnitOfWork CurrentUnitOfWork => UnitOfWorkManager.Current;

        protected string LocalizationSourceName { get; set; }

        protected ILocalizationSource LocalizationSource
        {
            get
            {
                if (LocalizationSourceName == null)
                    throw new AbpException("Must set LocalizationSourceName before, in order to get LocalizationSource");
                return LocalizationManager.GetSource(LocalizationSourceName);
            }
        }

        protected virtual string L(string name) => LocalizationSource.GetString(name);

        protected string L(string name, params object[] args) => string.Format(L(name), args);
    }
}
