// Stand-in for the module-zero library of the application framework (not served here): the handler
// that removes a deleted user's organization unit memberships.
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Events.Bus.Entities;
using Abp.Events.Bus.Handlers;

namespace Abp.Authorization.Users
{
    public class UserOrganizationUnitRemover : IEventHandler<EntityDeletedEventData<AbpUserBase>>, ITransientDependency
    {
        private readonly IRepository<UserOrganizationUnit, long> _userOrganizationUnitRepository;
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        public UserOrganizationUnitRemover(IRepository<UserOrganizationUnit, long> userOrganizationUnitRepository, IUnitOfWorkManager unitOfWorkManager)
        {
            _userOrganizationUnitRepository = userOrganizationUnitRepository;
            _unitOfWorkManager = unitOfWorkManager;
        }

        public virtual void HandleEvent(EntityDeletedEventData<AbpUserBase> eventData)
        {
            using (var unitOfWork = _unitOfWorkManager.Begin())
            using (_unitOfWorkManager.Current.SetTenantId(eventData.Entity.TenantId))
            {
                _userOrganizationUnitRepository.Delete(uou => uou.UserId == eventData.Entity.Id);
                unitOfWork.Complete();
            }
        }
    }
}
