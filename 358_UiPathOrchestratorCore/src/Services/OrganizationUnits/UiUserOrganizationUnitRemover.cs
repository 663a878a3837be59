/*
 * Handles user deletion events asynchronously by soft-deleting every user-organization-unit row
 * that belongs to the deleted user. The work runs in its own non-transactional unit of work,
 * scoped to the user's tenant. The class is registered as transient.
 */
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.Events.Bus.Entities;
using Abp.Events.Bus.Handlers;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.Interfaces.Repositories;

namespace UiPath.Orchestrator.Core.Services.OrganizationUnits
{
    public class UiUserOrganizationUnitRemover : IAsyncEventHandler<EntityDeletedEventData<Abp.Authorization.Users.AbpUserBase>>, ITransientDependency
    {
        private readonly IUserOrganizationUnitsRepository _userOrganizationUnitRepository;
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        public UiUserOrganizationUnitRemover(IUserOrganizationUnitsRepository userOrganizationUnitRepository, IUnitOfWorkManager unitOfWorkManager)
        {
            _userOrganizationUnitRepository = userOrganizationUnitRepository;
            _unitOfWorkManager = unitOfWorkManager;
        }

        public async Task HandleEventAsync(EntityDeletedEventData<Abp.Authorization.Users.AbpUserBase> eventData)
        {
            // Begin must come first because SetTenantId acts on the current unit of work. Disposal
            // runs in reverse, so the previous tenant is restored before the unit of work ends.
            using (var unitOfWork = _unitOfWorkManager.Begin(new UnitOfWorkOptions { IsTransactional = false }))
            using (_unitOfWorkManager.Current.SetTenantId(eventData.Entity.TenantId))
            {
                // Under the tenant filter, matching on UserId selects only this user's links.
                // ToList loads them all before the bulk call. With no matches, an empty list is
                // passed on.
                var robots = _userOrganizationUnitRepository.GetAll()
                    .Where(uou => uou.UserId == eventData.Entity.Id)
                    .ToList();

                // CompleteAsync after the delete commits the unit of work. If the delete throws,
                // completion is skipped and the using block disposes the unit of work without
                // completing it.
                await _userOrganizationUnitRepository.BulkSoftDeleteAsync(robots, false);
                await unitOfWork.CompleteAsync();
            }
        }
    }
}
