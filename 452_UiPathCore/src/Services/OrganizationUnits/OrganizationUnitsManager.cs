/*
 * Extends ABP's organization unit manager with query helpers, a delete that refuses units that
 * still have dependent entities and then clears cached unit lists, and a case-insensitive check
 * against duplicate names among sibling units.
 */
using Abp.Organizations;
using System.Threading.Tasks;
using JetBrains.Annotations;
using System.Collections.Generic;
using System.Linq;
using UiPath.Core.Interfaces.Repositories;
using System;
using Abp.UI;
using Abp.Runtime.Caching;
using Abp.Domain.Repositories;
using UiPath.Core.Exceptions;
using UiPath.Core.Resources;

namespace UiPath.Core.Services.OrganizationUnits
{
    public class OrganizationUnitsManager : OrganizationUnitManager
    {
        private readonly IOrganizationUnitsRepository _mainRepository;
        private readonly ICacheManager _cacheManager;

        /// <summary>
        /// Cache named UsersOrganizations that maps a long key to a list of unit ids; this class
        /// only ever clears it.
        /// </summary>
        private ITypedCache<long, List<long>> OrganizationUnitsCache =>
            _cacheManager.GetCache<long, List<long>>("UsersOrganizations");

        public OrganizationUnitsManager(
            IOrganizationUnitsRepository mainRepo,
            ICacheManager cacheManager
            ) : base(mainRepo)
        {
            _mainRepository = mainRepo;
            _cacheManager = cacheManager;
        }

        [UsedImplicitly]
        public IQueryable<OrganizationUnit> FindAll()
        {
            return _mainRepository.GetAll();
        }

        [UsedImplicitly]
        public async Task<OrganizationUnit> GetInstanceAsync(long id)
        {
            return await _mainRepository.GetAsync(id);
        }

        [UsedImplicitly]
        public async Task<long> CountAsync()
        {
            return await _mainRepository.CountAsync();
        }

        /// <summary>
        /// The dependency check throws before anything is deleted, and the whole cache is cleared
        /// only after a successful delete, so no cached list keeps a removed unit.
        /// </summary>
        public override async Task DeleteAsync(long id)
        {
            await CheckNoRelatedEntitiesAttached(id);
            await base.DeleteAsync(id);
            await OrganizationUnitsCache.ClearAsync();
        }

        protected override async Task ValidateOrganizationUnitAsync(OrganizationUnit organizationUnit)
        {
            // Siblings are units under the same parent, excluding the unit itself so an update may
            // keep its own name; for example, "Sales" clashes with a sibling named "SALES".
            if ((from ou in (await FindChildrenAsync(organizationUnit.ParentId))
                     .Where(ou => ou.Id != organizationUnit.Id).ToList()
                 where string.Equals(ou.DisplayName, organizationUnit.DisplayName, StringComparison.OrdinalIgnoreCase)
                 select ou).Any())
            {
                throw new UserFriendlyException(L("OrganizationUnitDuplicateDisplayNameWarning", organizationUnit.DisplayName));
            }
        }

        private async Task CheckNoRelatedEntitiesAttached(long id)
        {
            // A conflict is raised whenever the repository reports any entity still attached to
            // the unit.
            if (await _mainRepository.HasDependentEntitiesAsync(id))
            {
                throw new BusinessConflictException(this.L(ErrorMessages.OrganizationHasEntities));
            }
        }
    }
}
