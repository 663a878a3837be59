// Stand-in for the module-zero library of the application framework (not served here): editions and
// their manager over the editions repository and the feature value store.
using Abp.Application.Features;
using Abp.Domain.Entities.Auditing;
using Abp.Domain.Repositories;
using Abp.Domain.Services;

namespace Abp.Application.Editions
{
    public class Edition : FullAuditedEntity
    {
        public virtual string Name { get; set; }

        public virtual string DisplayName { get; set; }
    }

    public class AbpEditionManager : IDomainService
    {
        public AbpEditionManager(IRepository<Edition> editionRepository, IAbpZeroFeatureValueStore featureValueStore)
        {
            EditionRepository = editionRepository;
            FeatureValueStore = featureValueStore;
        }

        protected IRepository<Edition> EditionRepository { get; }

        protected IAbpZeroFeatureValueStore FeatureValueStore { get; }
    }
}

namespace Abp.Application.Features
{
    /// <summary>
    /// The feature value store of the module, which also keeps editions' feature values.
    /// </summary>
    public interface IAbpZeroFeatureValueStore : IFeatureValueStore
    {
    }
}
