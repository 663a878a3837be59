/*
 * Subclasses UserOrganizationUnitRemover with an empty handler. The base class's reaction to user
 * deletion is switched off, while its constructor dependencies are still passed through.
 */
using Abp.Authorization.Users;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Events.Bus.Entities;
using Abp.Events.Bus.Handlers;
using Abp.Organizations;

namespace UiPath.Orchestrator.Core.Services.OrganizationUnits
{
    internal class NopUserOrganizationUnitRemover : UserOrganizationUnitRemover
    {
        public NopUserOrganizationUnitRemover(IRepository<UserOrganizationUnit, long> userOrganizationUnitRepository, IUnitOfWorkManager unitOfWorkManager)
            : base(userOrganizationUnitRepository, unitOfWorkManager)
        {
        }

        /// <summary>
        /// Overrides the base handler with an empty body: the event is neither processed nor
        /// rethrown.
        /// </summary>
        public override void HandleEvent(EntityDeletedEventData<AbpUserBase> eventData)
        {
            // do nothing
        }
    }
}
