using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using UiPath.Orchestrator.Application.MultiTenancy;
using UiPath.Orchestrator.Application.MultiTenancy.Dto;
using UiPath.Orchestrator.Application.Provisioning;
using UiPath.Orchestrator.Core.DirectoryService;
using UiPath.Orchestrator.Core.Model.MultiTenancy;

namespace UiPath.Orchestrator.Security.Auth.Common.UserMapping
{
    /// <summary>
    /// Maps a directory user onto the tenants: a tenant knows the user when it holds the user or
    /// one of the user's directory groups; mapping provisions the user in the tenant through its
    /// groups (an existing user of that name is taken over).
    /// </summary>
    public class DirectoryUserMapper : IDirectoryUserMapper, ITransientDependency
    {
        private readonly IDirectoryUserManager _directoryUserManager;
        private readonly IdentityDirectoryProvisioner _provisioner;
        private readonly IRepository<UiTenant> _tenantRepository;
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        public DirectoryUserMapper(
            IDirectoryUserManager directoryUserManager,
            IdentityDirectoryProvisioner provisioner,
            IRepository<UiTenant> tenantRepository,
            IUnitOfWorkManager unitOfWorkManager)
        {
            _directoryUserManager = directoryUserManager;
            _provisioner = provisioner;
            _tenantRepository = tenantRepository;
            _unitOfWorkManager = unitOfWorkManager;
        }

        [UnitOfWork]
        public virtual async Task<IEnumerable<TenantDto>> GetTenantsAsync(string domain, string identifier)
        {
            var directoryUser = await _directoryUserManager.Client.GetUserByIdentifierAsync(domain, identifier);
            if (directoryUser == null)
            {
                return Enumerable.Empty<TenantDto>();
            }

            var known = new List<TenantDto>();
            foreach (var tenant in await _tenantRepository.GetAllListAsync(t => t.IsActive))
            {
                using (_unitOfWorkManager.Current.SetTenantId(tenant.Id))
                {
                    if (await _directoryUserManager.GetUserAsync(domain, directoryUser.IdentityName) != null
                        || (await _directoryUserManager.GetGroupsByUserIdentifierAsync(domain, identifier)).Any())
                    {
                        known.Add(TenantService.ToDto(tenant));
                    }
                }
            }

            return known;
        }

        [UnitOfWork]
        public virtual async Task<ExternalLoginResult> MapLoginAsync(string domain, string identifier, string tenancyName)
        {
            var directoryUser = await _directoryUserManager.Client.GetUserByIdentifierAsync(domain, identifier);
            return directoryUser != null && await _provisioner.ProvisionUserAsync(directoryUser) != null
                ? ExternalLoginResult.Provisioned
                : ExternalLoginResult.NotMapped;
        }
    }
}
