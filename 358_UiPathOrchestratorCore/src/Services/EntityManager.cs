using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using UiPath.Orchestrator.Core.Interfaces.Repositories;

namespace UiPath.Orchestrator.Core.Services
{
    /// <summary>
    /// Base of the managers of one entity type: create, update, delete and read over its
    /// repository.
    /// </summary>
    public class EntityManager<T> : DomainServiceBase where T : class, IEntity<long>
    {
        public EntityManager(IUiPathRepository<T> mainRepo)
        {
            MainRepo = mainRepo;
        }

        protected IUiPathRepository<T> MainRepo { get; }

        /// <summary>
        /// Inserts the entity and returns it with its generated id.
        /// </summary>
        public virtual async Task<T> CreateAsync(T entity)
        {
            entity.Id = await MainRepo.InsertAndGetIdAsync(entity);
            return entity;
        }

        public virtual async Task UpdateAsync(T entity)
        {
            await MainRepo.UpdateAsync(entity);
        }

        public virtual async Task DeleteAsync(long id)
        {
            await MainRepo.DeleteAsync(id);
        }

        /// <summary>
        /// Read without change tracking by default; throws NotFoundException for an unknown id.
        /// </summary>
        public virtual Task<T> GetInstanceAsync(long id, string[] includedPaths = null, bool noTracking = true)
        {
            return MainRepo.GetAsync(id, includedPaths, noTracking);
        }

        /// <summary>
        /// The lazy query of the entities, without change tracking by default.
        /// </summary>
        public virtual IQueryable<T> FindAll(string[] includePaths = null, bool asNoTracking = true, bool disableGlobalFilter = false)
        {
            return MainRepo.GetQuery(includePaths, asNoTracking, disableGlobalFilter);
        }

        /// <summary>
        /// The first entity that matches; null when none does.
        /// </summary>
        public virtual Task<T> GetInstanceAsync(System.Linq.Expressions.Expression<Func<T, bool>> predicate, string[] includedPaths = null, bool noTracking = true)
        {
            return UiPath.Orchestrator.Core.Extensions.Queryable.AsyncQueryableExtensions.FirstOrDefaultAsync(MainRepo.GetQuery(includedPaths, noTracking).Where(predicate));
        }
    }
}
