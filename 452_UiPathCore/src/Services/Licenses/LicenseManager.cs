/*
 * Keeps one license per tenant, stored as an encoded string and cached per tenant, and hands out
 * robot licenses against it. SetLicenseAsync validates and saves the string, then refreshes the
 * cache that GetLicense reads; all the license checks start from GetLicense. A non-concurrent
 * license grants every robot a license without storing rows. A concurrent license keeps one
 * UiRobotLicense row per robot, capped per robot type, and each released row is logged with its
 * time span. Switching from a concurrent to a non-concurrent license releases all held rows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Core.Exceptions;
using UiPath.Core.Interfaces.Repositories;
using UiPath.Core.Model;
using UiPath.Core.Model.License;
using Newtonsoft.Json;
using System;
using UiPath.Core.Extensions;
using Abp;
using Abp.Events.Bus;
using Castle.Core.Logging;
using JetBrains.Annotations;
using UiPath.Core.Resources;
using UiPath.Core.Extensions;
using UiPath.Core.Helpers;
using Abp.Timing;
using Abp.Domain.Uow;
using Abp.Runtime.Caching;

namespace UiPath.Core.Services.Licenses
{
    public class LicenseManager : EntityManager<UiLicense>
    {
        private readonly ICacheManager _cacheManager;
        private readonly IRobotLicenseLogsRepository _logsRepository;
        private readonly IRobotLicensesRepository _robotLicensesRepository;

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        // Justification: We have constructor setup and andle mock setup
        public IEventBus EventBus { get; set; }

        /// <summary>
        /// Keyed by tenant id; it holds the stored license string rather than the parsed model, so
        /// every read parses it again.
        /// </summary>
        private ITypedCache<int?, string> LicenseCache =>
            _cacheManager.GetCache<int?, string>(UiPathConsts.PerTenantLicenseCacheName);

        public LicenseManager
        (
            IUiPathRepository<UiLicense> licenseRepository,
            IRobotLicenseLogsRepository logsRepository,
            IRobotLicensesRepository robotLicensesRepository,
            ICacheManager cacheManager
        ) : base(licenseRepository)
        {
            _robotLicensesRepository = robotLicensesRepository;
            _logsRepository = logsRepository;
            _cacheManager = cacheManager;
        }

        [UsedImplicitly]
        public async Task SetLicenseAsync(string licenseData)
        {
            var tenantId = UnitOfWorkManager.Current.GetTenantId();

            // Validation runs before any write, so a duplicate or unreadable string leaves both
            // the stored license and the cache unchanged.
            await ValidateLicense(licenseData, tenantId);

            // The tenant filter limits this to the current tenant's rows, and only the first row
            // is used.
            var existingLicense = FindAll(noTracking: true).FirstOrDefault();
            if (existingLicense == null)
            {
                existingLicense = new UiLicense
                {
                    EncryptedLicenseInfo = licenseData,
                };
                await mainRepo.InsertAsync(existingLicense);
            }
            else
            {
                var currentLicense = DeserializeLicense(existingLicense.EncryptedLicenseInfo);
                var newLicense = DeserializeLicense(licenseData);
                // Only a switch from concurrent to non-concurrent frees the held robot licenses,
                // because a non-concurrent license needs no rows; other switches keep them.
                if (currentLicense.Concurrent && !newLicense.Concurrent)
                {
                    await ReleaseAllAsync(tenantId);
                }
                existingLicense.EncryptedLicenseInfo = licenseData;
                await mainRepo.UpdateAsync(existingLicense);
            }

            // Written after the repository so that GetLicense, which reads the cache first, sees
            // the new string.
            await LicenseCache.SetAsync(UnitOfWorkManager.Current.GetTenantId(), licenseData);
        }

        private async Task ValidateLicense(string licenseData, int? tenantId)
        {
            // The tenant filter is lifted so the count covers all tenants; the same string stored
            // under another tenant id is rejected as a conflict.
            using (UnitOfWorkManager.Current.DisableFilter(AbpDataFilters.MustHaveTenant))
            {
                if (await mainRepo.CountAsync(l => l.TenantId != tenantId && l.EncryptedLicenseInfo == licenseData) > 0)
                {
                    throw new BusinessConflictException(this.L(ErrorMessages.LicenseUsedByAnotherTenant));
                }
            }

            try
            {
                // Parsing serves as the format check; any exception is logged and reported as a
                // bad request.
                DeserializeLicense(licenseData);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                throw new BadRequestException(this.L(ErrorMessages.InvalidLicenseFormat));
            }
        }

        [UsedImplicitly]
        public LicenseModel GetLicense()
        {
            var tenantId = UnitOfWorkManager.Current.GetTenantId();

            // On a cache miss the factory loads the tenant's stored string, or null when the
            // tenant has no license row.
            var licenseInfo = LicenseCache.Get(tenantId, () => FindAll(noTracking: true)
                .FirstOrDefault(l => l.TenantId == tenantId)?.EncryptedLicenseInfo);

            // Without a license, community edition gets a one-year unregistered license with two
            // Dev robots and no others; other editions get null.
            if (licenseInfo == null)
            {
                // provide default license for community edition
                if (EditionHelper.IsCommunityEdition)
                {
                    return new LicenseModel()
                    {
                        Attended = 0,
                        Unattended = 0,
                        Free = 0,
                        Dev = 2,
                        ExpireDate = DateTimeOffset.UtcNow.AddYears(1).ToUnixTimeSeconds(),
                        Unregistred = true
                    };
                }
                else
                {
                    return null;
                }
            }
            return DeserializeLicense(licenseInfo);
        }

        [UsedImplicitly]
        public async Task<Dictionary<long, bool>> HaveLicensesAsync(IEnumerable<long> robotIds)
        {
            var license = GetLicense();
            // With a missing or expired license every id maps to false; with a non-concurrent one
            // every id maps to true without a lookup. Duplicate ids make ToDictionary throw.
            if (license == null || license.IsExpired)
            {
                return robotIds.ToDictionary(robotId => robotId, robotId => false);
            }

            if (!license.Concurrent)
            {
                return robotIds.ToDictionary(robotId => robotId, robotId => true);
            }

            var robotLicenses = await _robotLicensesRepository.GetByIdsAsync(robotIds);

            // For a concurrent license, an id maps to true only if a robot license row exists for
            // it.
            return robotIds.ToDictionary(robotId => robotId, robotId =>
                robotLicenses.Any(r=> r.RobotId == robotId));
        }

        [UsedImplicitly]
        public IQueryable<UiRobotLicense> FindAllRobotLicenses()
        {
            return _robotLicensesRepository.FindAll();
        }

        [UsedImplicitly]
        public Task<bool> HasLicenseAsync(long robotId)
        {
            return HasLicenseAsync(robotId, GetLicense());
        }

        [UsedImplicitly]
        public async Task<bool> AcquireAsync(UiRobot robot)
        {
            var license = GetLicense();
            if (license == null)
            {
                return false;
            }
            if (license.IsExpired)
            {
                return false;
            }
            // A robot that already holds a license gets true without a new insert, which also
            // covers every non-concurrent license.
            if (await HasLicenseAsync(robot.Id, license))
            {
                return true; // already has license
            }
            // InsertIfCountAsync receives the license's count for this robot type and returns null
            // when it does not insert, which is reported as false.
            var robotLicense = await _robotLicensesRepository.InsertIfCountAsync
            (
                new UiRobotLicense
                {
                    TenantId = robot.TenantId,
                    RobotId = robot.Id,
                    RobotType = robot.Type,
                    Timestamp = Clock.Now
                }, license.GetCountForRobotType(robot.Type));

            return robotLicense != null;
        }

        [UsedImplicitly]
        public async Task<bool> ReleaseAsync(UiRobot robot)
        {
            var license = GetLicense();
            // Non-concurrent licenses keep no rows, so there is nothing to release and false is
            // returned.
            if (license == null || !license.Concurrent)
            {
                return false;
            }

            var robotLicense = await _robotLicensesRepository.GetByIdAsync(robot.Id);
            if (robotLicense == null)
            {
                return false;
            }

            // The log entry and the delete share one unit of work, so the span from acquisition to
            // now is recorded only together with the release.
            using (var uow = UnitOfWorkManager.Begin())
            {
                await _logsRepository.InsertAsync(new UiRobotLicenseLog()
                {
                    RobotId = robot.Id,
                    RobotType = robot.Type,
                    TenantId = robot.TenantId,
                    StartDate = robotLicense.Timestamp,
                    EndDate = Clock.Now
                });
                await _robotLicensesRepository.DeleteAsync(robotLicense);

                await uow.CompleteAsync();
            }

            return true;
        }


        /// <summary>
        /// Shared checks: no license or an expired one gives false, a non-concurrent one gives
        /// true, and otherwise the repository decides from the robot's row.
        /// </summary>
        private async Task<bool> HasLicenseAsync(long robotId, LicenseModel license)
        {
            if (license == null) return false; 
            if (license.IsExpired) return false;
            if (!license.Concurrent) return true;
            return await _robotLicensesRepository.HasLicenseAsync(robotId);
        }

        /// <summary>
        /// Publishes the change for the robot's tenant, with a timestamp of now when a license was
        /// gained and null when it was lost; EventBus must be set first.
        /// </summary>
        public void TriggerLicenseChangeEvent(UiRobot robot, bool hasLicense)
        {
            EventBus.Trigger(new LicenseUpdatedEventData(robot.TenantId)
            {
                RobotId = robot.Id,
                Timestamp = hasLicense ? Clock.Now : null,
                HasLicense = hasLicense,
            });
        }

        private async Task ReleaseAllAsync(int? tenantId)
        {
             // Each held row for the tenant is logged with a span ending now and then deleted.
             var robotLicenses = FindAllRobotLicenses().Where(x => x.TenantId == tenantId).ToList();
             foreach (var robotLicense in robotLicenses)
             {
                 await _logsRepository.InsertAsync(new UiRobotLicenseLog()
                 {
                     RobotId = robotLicense.RobotId,
                     RobotType = robotLicense.RobotType,
                     TenantId = robotLicense.TenantId,
                     StartDate = robotLicense.Timestamp,
                     EndDate = Clock.Now
                 });
                 await _robotLicensesRepository.DeleteAsync(robotLicense);
             }
        }

        /// <summary>
        /// The stored string is decoded by an extension method and then parsed as JSON; bad input
        /// throws, which ValidateLicense turns into a bad request.
        /// </summary>
        private static LicenseModel DeserializeLicense(string encryptedLicenseInfo)
        {
            var licenseJson = encryptedLicenseInfo.Deobfuscate();
            return JsonConvert.DeserializeObject<LicenseModel>(licenseJson);
        }
    }
}
