/*
 * Uses the framework's edition manager unchanged, passing the edition repository and feature value
 * store to the base, and fixes Standard as the default edition name.
 */
using Abp.Application.Editions;
using Abp.Domain.Repositories;
using Abp.Application.Features;

namespace UiPath.Orchestrator.Core.Services.Editions {
    public class EditionManager : AbpEditionManager {
        public const string DefaultEditionName = "Standard";

        public EditionManager(
            IRepository<Edition> editionRepository,
            IAbpZeroFeatureValueStore featureValueStore)
            : base(
                 editionRepository,
                  featureValueStore)
        {
        }
    }
}
