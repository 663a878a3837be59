using Abp.Domain.Entities;
using Abp.Domain.Repositories;

namespace UiPath.Orchestrator.Core.Interfaces.Repositories
{
    /// <summary>
    /// Repository of the orchestrator's entities, keyed by a long id.
    /// </summary>
    public interface IUiPathRepository<TEntity> : IRepository<TEntity, long> where TEntity : class, IEntity<long>
    {
    }
}
