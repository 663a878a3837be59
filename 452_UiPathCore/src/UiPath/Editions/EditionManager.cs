/*
 * Edition manager that only passes its repositories to the ABP base class.
 */
using Abp.Application.Editions;
using Abp.Application.Features;
using Abp.Domain.Repositories;
using UiPath.Core.Model.MultiTenancy;

namespace UiPath.Editions
{
    public class EditionManager : AbpEditionManager
    {
        /// <summary>
        /// Name of the edition used as the default.
        /// </summary>
        public const string DefaultEditionName = "Standard";

        public EditionManager(IRepository<Edition> editionRepository, IAbpZeroFeatureValueStore featureValueStore)
            : base(editionRepository, featureValueStore)
        {
        }
    }
}
