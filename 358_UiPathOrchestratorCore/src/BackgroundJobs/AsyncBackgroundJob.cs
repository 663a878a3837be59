/*
 * Base for asynchronous background jobs over TArgs. Subclasses implement ExecuteAsync and
 * ResolveTenantId and may call ResolveTenant to load the tenant the arguments point to.
 * ResolveTenant runs in its own unit of work with the soft-delete filter disabled, so soft-deleted
 * tenants are still found. It returns null when no id is resolved or when the repository raises
 * EntityNotFoundException. UnitOfWorkManager and TenantRepository are set from outside as
 * properties, and reading UnitOfWorkManager before it is set throws.
 */
using Abp.Domain.Entities; 
using Abp.Domain.Repositories; 
using Abp.Domain.Uow; 
using Castle.Core.Logging; 
using System; 
using System.Threading.Tasks; 
using UiPath.Orchestrator.Core.Model.MultiTenancy; 

namespace UiPath.Orchestrator.Core.BackgroundJobs
{
    public abstract class AsyncBackgroundJob<TArgs> : IAsyncBackgroundJob<TArgs>
    {
        private IUnitOfWorkManager _unitOfWorkManager;

        public IUnitOfWorkManager UnitOfWorkManager
        {
            get
            {
                if (_unitOfWorkManager == null)
                {
                    throw new InvalidOperationException("Must set UnitOfWorkManager before use it.");
                }

                return _unitOfWorkManager;
            }
            set
            {
                _unitOfWorkManager = value;
            }
        }

        public ILogger Logger { get; set; }

        public IRepository<UiTenant> TenantRepository { get; set; }

        protected AsyncBackgroundJob()
        {
            // Starts as a no-op logger, so the Warn call in ResolveTenant works even when no
            // logger is injected.
            Logger = NullLogger.Instance;
        }

        public abstract Task<BackgroundJobAction> ExecuteAsync(TArgs args);
        protected abstract Task<int?> ResolveTenantId(TArgs args);

        protected async Task<UiTenant> ResolveTenant(TArgs args)
        {
            try
            {
                UiTenant tenant = null;
                using (var uow = UnitOfWorkManager.Begin())
                {
                    using (UnitOfWorkManager.Current.DisableFilter(AbpDataFilters.SoftDelete))
                    {
                        var tenantIdToUserFor = await ResolveTenantId(args);
                        if (tenantIdToUserFor.HasValue)
                        {
                            tenant = await TenantRepository.GetAsync(tenantIdToUserFor.Value);
                        }

                        // Completing the unit of work is skipped if the lookup throws. The using
                        // blocks then dispose it, and the exception is either caught below or
                        // propagates.
                        await uow.CompleteAsync();
                    }
                }

                return tenant;
            }
            catch (EntityNotFoundException exception)
            {
                Logger.Warn(exception.Message);
                return null;
            }
        }
    }
}
