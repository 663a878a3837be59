using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using Abp.Domain.Uow;
using UiPath.Orchestrator.Analytics.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Services;

namespace UiPath.Orchestrator.Analytics.Core.Services
{
    /// <summary>
    /// Base of the services over one entity of the Insights database.
    /// </summary>
    public abstract class AnalyticsEntityManager<T> : DomainServiceBase where T : class, IEntity<long>
    {
        protected readonly IUiPathAnalyticsRepository<T> Repository;

        protected AnalyticsEntityManager(IUiPathAnalyticsRepository<T> repository)
        {
            Repository = repository;
        }

        /// <summary>
        /// With disableFilters, the tenant filters of the current unit of work are turned off, so
        /// every tenant's rows are seen.
        /// </summary>
        public virtual IQueryable<T> FindAll(bool disableFilters = false)
        {
            if (disableFilters)
            {
                UnitOfWorkManager.Current?.DisableFilter(AbpDataFilters.MayHaveTenant, AbpDataFilters.MustHaveTenant);
            }

            return Repository.GetAll();
        }

        public virtual Task<T> CreateAsync(T entity)
        {
            return Repository.InsertAsync(entity);
        }

        public virtual Task<T> UpdateAsync(T entity)
        {
            return Repository.UpdateAsync(entity);
        }
    }
}
