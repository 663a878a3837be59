using Abp.Domain.Entities;
using Abp.Domain.Repositories;

namespace UiPath.Orchestrator.Analytics.Core.Interfaces.Repositories
{
    /// <summary>
    /// Repository of an entity of the Insights database, keyed by a long id.
    /// </summary>
    public interface IUiPathAnalyticsRepository<TEntity> : IRepository<TEntity, long> where TEntity : class, IEntity<long>
    {
    }
}
