/*
 * Manages robots. Create and update reject a key or a case-insensitive name that another robot
 * already has. Delete clears the robot's assets, environment links and schedule targets before
 * removing the robot. The tenant lookups join matching robots to the tenant repository and return
 * the first tenant found, or null.
 */
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Extensions;
using Abp.UI;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using UiPath.Core.Interfaces.Repositories;
using UiPath.Core.Model;
using UiPath.Core.Model.MultiTenancy;
using UiPath.Core.Resources;
using System.Runtime.CompilerServices;
using Abp.Collections.Extensions;

namespace UiPath.Core.Services
{
    public class RobotsManager : EntityManager<UiRobot>
    {
        private readonly IAssetsRepository _assetsRepo;
        private readonly IRepository<UiTenant> _tenantRepository;
        private readonly IUiPathRepository<UiRobot> _robotsRepository;
        private readonly ProcessSchedulesManager _schedulesManager;

        public RobotsManager(
            IUiPathRepository<UiRobot> robotsRepository,
            IAssetsRepository assetsRepository,
            IRepository<UiTenant> tenantRepository,
            ProcessSchedulesManager schedulesManager)
            : base(robotsRepository)
        {
            _assetsRepo = assetsRepository;
            _tenantRepository = tenantRepository;
            _robotsRepository = robotsRepository;
            _schedulesManager = schedulesManager;
        }

        public override async Task<long> CreateAsync(UiRobot entity)
        {
            // A new robot passes 0 as the id to exclude, so matching robots with any nonzero id
            // count as conflicts.
            await CheckUniqueRobot(entity.Key, currentId: default(long), robotName: entity.Name);
            return await base.CreateAsync(entity);
        }

        public override async Task UpdateAsync(UiRobot entity)
        {
            await CheckUniqueRobot(entity.Key, currentId: entity.Id, robotName: entity.Name);
            await base.UpdateAsync(entity);
        }

        public override async Task DeleteAsync(long robotId)
        {
            // Environments are loaded because removing the robot from them needs each
            // environment's Robots list.
            UiRobot robotToDelete = GetInstance(r => r.Id == robotId, new[] { "Environments" }, false);

            // An unknown id does nothing and raises no error.
            if (robotToDelete != null)
            {
                _assetsRepo.DeleteRobotAssets(robotId);
                DeleteRobotEnvironmentAssociation(robotToDelete);
                _schedulesManager.DeleteRobotScheduleTargets(robotToDelete);

                await mainRepo.DeleteAsync(robotToDelete);
            }
        }

        public UiTenant GetTenant(string robotKey)
        {
            return FindAll(includePaths: null, noTracking: true)
                .Where(r => r.Key == robotKey)
                .Join(_tenantRepository.GetAll(), robot => robot.TenantId, tenant => tenant.Id, (robot, tenant) => tenant)
                .FirstOrDefault();
        }

        /// <summary>
        /// Only one tenant comes back even when the robots belong to different tenants, and an
        /// empty key list gives null.
        /// </summary>
        public UiTenant GetTenant(IEnumerable<string> robotKeys)
        {
            return FindAll(includePaths: null, noTracking: true)
                .Where(r => robotKeys.Contains(r.Key))
                .Join(_tenantRepository.GetAll(), robot => robot.TenantId, tenant => tenant.Id, (robot, tenant) => tenant)
                .FirstOrDefault();
        }

        public UiTenant GetTenantByLicenseKey(string licenseKey)
        {
            return FindAll(includePaths: null, noTracking: true)
               .Where(r => r.LicenseKey == licenseKey)
               .Join(_tenantRepository.GetAll(), robot => robot.TenantId, tenant => tenant.Id, (robot, tenant) => tenant)
               .FirstOrDefault();
        }

        private async Task CheckUniqueRobot(string robotKey, long currentId, string robotName)
        {
            // Keys are compared exactly and names ignore case through ToLower.
            List<UiRobot> robotsWithCurrentKeyOrId = await mainRepo
                .GetAllListAsync(r => r.Id != currentId && (r.Key == robotKey || r.Name.ToLower() == robotName.ToLower()));

            if (robotsWithCurrentKeyOrId.Count == 0)
            {
                return;
            }

            // Only the first conflict is checked. Example: an existing robot named "Bot1" with key
            // K1 and a new robot "bot1" with key K2 gives the name error, while a different name
            // with key K1 gives the key error.
            if (robotsWithCurrentKeyOrId.First().Name.ToLower() == robotName.ToLower())
            {
                throw new UserFriendlyException(L(ErrorMessages.NameAlreadyUsed, robotName));
            }

            throw new UserFriendlyException(L(ErrorMessages.KeyAlreadyUsed, "Robot"));
        }

        private static void DeleteRobotEnvironmentAssociation(UiRobot robotToDelete)
        {
            // ToList copies the environment list before removing the robot from each environment's
            // Robots collection.
            robotToDelete.Environments.ToList().ForEach(e => e.Robots.Remove(robotToDelete));
        }
    }
}
