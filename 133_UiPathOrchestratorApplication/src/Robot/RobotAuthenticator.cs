using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using UiPath.Orchestrator.Application.Robot.Interfaces;
using UiPath.Orchestrator.Core.Model.Machine;
using UiPath.Orchestrator.Core.Model.Sessions;
using UiPath.Orchestrator.Core.Services.MultiTenancy;

namespace UiPath.Orchestrator.Application.Robot
{
    /// <summary>
    /// A robot signs in with the license key of its machine: the key names the machine, whatever
    /// its tenant, and the machine's tenant (when active) is the one the robot signs in to.
    /// </summary>
    public class RobotAuthenticator : IRobotAuthenticator, ITransientDependency
    {
        private readonly IRepository<UiMachine, long> _machineRepository;
        private readonly ITenantManager _tenantManager;
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        public RobotAuthenticator(IRepository<UiMachine, long> machineRepository, ITenantManager tenantManager, IUnitOfWorkManager unitOfWorkManager)
        {
            _machineRepository = machineRepository;
            _tenantManager = tenantManager;
            _unitOfWorkManager = unitOfWorkManager;
        }

        [UnitOfWork]
        public virtual async Task<RobotAuthorizationResult> AuthorizeAsync(string licenseKey)
            => new RobotAuthorizationResult { Success = await GetLoginContextAsync(licenseKey) != null };

        [UnitOfWork]
        public virtual async Task<RobotLoginContext> GetLoginContextAsync(string licenseKey)
        {
            if (string.IsNullOrEmpty(licenseKey))
            {
                return null;
            }

            UiMachine machine;
            using (_unitOfWorkManager.Current.DisableFilter(AbpDataFilters.MustHaveTenant, AbpDataFilters.MayHaveTenant))
            {
                machine = (await _machineRepository.GetAllListAsync(m => m.LicenseKey == licenseKey)).FirstOrDefault();
            }

            var tenant = machine == null ? null : await _tenantManager.GetByIdAsync(machine.TenantId);
            return tenant?.IsActive == true ? new RobotLoginContext { TenantId = tenant.Id, TenancyName = tenant.TenancyName } : null;
        }
    }
}
