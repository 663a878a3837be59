/*
 * Keeps an ingestion marker per event type and tenant that holds an event Id position.
 * GetOrCreateIngestionMarkerAsync returns the tenant's marker, or creates one seeded from the host
 * marker (tenant 0), or, if there is none, from the tenant's highest event Id. UpdateMarkerAsync
 * later overwrites the stored value. GetLastEventId reads that highest Id from the job-event,
 * queue-item-event, license-log or robot-license-log repository.
 */
using System.Linq;
using System.Threading.Tasks;
using Abp.Timing;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using UiPath.Orchestrator.Analytics.Core.Enums;
using UiPath.Orchestrator.Analytics.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Analytics.Core.Model;
using UiPath.Orchestrator.Core.Extensions.Queryable;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model.Jobs;
using UiPath.Orchestrator.Core.Model.License;
using UiPath.Orchestrator.Core.Model.Queues;

namespace UiPath.Orchestrator.Analytics.Core.Services
{
    public class IngestionMarkersManager : AnalyticsEntityManager<UiIngestionMarker>
    {
        private readonly IUiPathRepository<UiQueueItemEvent> _queueItemEventsRepo;
        private readonly IUiPathRepository<UiJobEvent> _jobEventsRepo;
        private readonly IUiPathRepository<UiLicenseLog> _licenseLogsRepo;
        private readonly IUiPathRepository<UiRobotLicenseLog> _robotLicenseLogsRepo;

        public IngestionMarkersManager(
            IUiPathAnalyticsRepository<UiIngestionMarker> ingestionMarkersRepository,
            IUiPathRepository<UiQueueItemEvent> queueItemEventsRepo,
            IUiPathRepository<UiJobEvent> jobEventsRepo,
            IUiPathRepository<UiLicenseLog> licenseLogsRepo,
            IUiPathRepository<UiRobotLicenseLog> robotLicenseLogsRepo) : base(ingestionMarkersRepository)
        {
            _queueItemEventsRepo = queueItemEventsRepo;
            _jobEventsRepo = jobEventsRepo;
            _licenseLogsRepo = licenseLogsRepo;
            _robotLicenseLogsRepo = robotLicenseLogsRepo;
        }

        /// <summary>
        /// The marker must already exist (for example through GetOrCreateIngestionMarkerAsync); if
        /// none matches, marker is null and the assignment throws. Saves through the current unit
        /// of work, so a caller must have one active.
        /// </summary>
        public async Task UpdateMarkerAsync(IngestionEventType ingestionEventType, long newValue, long tenantId)
        {
            var marker = await FindAll().FirstOrDefaultAsync(wm =>
                wm.IngestionEventType == ingestionEventType && wm.TenantId == tenantId);

            marker.PerTenantValue = newValue;
            marker.ModificationTime = Clock.Now;
            await UpdateAsync(marker);
            await UnitOfWorkManager.Current.SaveChangesAsync();
        }

        /// <summary>
        /// Runs in its own non-transactional unit of work, and queries with filters disabled, so
        /// rows are found whatever data filters the caller has active.
        /// </summary>
        [UnitOfWork(IsDisabled = true)]
        public virtual async Task<UiIngestionMarker> GetOrCreateIngestionMarkerAsync(IngestionEventType ingestionEventType, long tenantId)
        {
            using (var uow = UnitOfWorkManager.Begin(new UnitOfWorkOptions { IsTransactional = false }))
            {
                var currentTenantMarker = await FindAll(disableFilters: true)
                    .FirstOrDefaultAsync(wm =>
                        wm.IngestionEventType == ingestionEventType && wm.TenantId == tenantId);

                if (currentTenantMarker != null)
                {
                    return currentTenantMarker;
                }

                var hostMarker = await FindAll(disableFilters: true)
                    .FirstOrDefaultAsync(wm =>
                        wm.IngestionEventType == ingestionEventType && wm.TenantId == 0);

                // Uses the host marker's Value, not PerTenantValue. Example: host Value 500 seeds
                // 500; with no host marker and a highest job event Id of 1200, it seeds 1200; with
                // no events, 0.
                long marker = hostMarker?.Value ?? await GetLastEventId(ingestionEventType, tenantId);

                var newMarker = new UiIngestionMarker
                {
                    PerTenantValue = marker,
                    TenantId = tenantId,
                    IngestionEventType = ingestionEventType,
                    CreationTime = Clock.Now,
                    ModificationTime = Clock.Now,
                };

                newMarker = await CreateAsync(newMarker);
                // Saved and completed before returning, so the new marker is persisted even when
                // the caller's own work later fails.
                await UnitOfWorkManager.Current.SaveChangesAsync();
                await uow.CompleteAsync();
                return newMarker;
            }
        }

        /// <summary>
        /// Returns the tenant's highest Id in the repository for the event type, 0 when it has no
        /// rows, and -1 for any other event type.
        /// </summary>
        [UnitOfWork(IsDisabled = true)]
        public async Task<long> GetLastEventId(IngestionEventType ingestionEventType, long lenantId)
        {
            long last;
            using (var uow = UnitOfWorkManager.Begin( new UnitOfWorkOptions {IsTransactional = false}))
            {
                switch (ingestionEventType)
                {
                    case IngestionEventType.JobEvent:
                        // DefaultIfEmpty(0) makes Max yield 0 for a tenant with no rows, instead
                        // of failing on an empty sequence.
                        last = await _jobEventsRepo.GetAll()
                            .Where(e => e.TenantId == lenantId)
                            .Select(e => e.Id)
                            .DefaultIfEmpty(0).MaxAsync();
                        break;

                    case IngestionEventType.QueueItemEvent:
                        last = await _queueItemEventsRepo.GetAll()
                            .Where(e => e.TenantId == lenantId)
                            .Select(e => e.Id)
                            .DefaultIfEmpty(0)
                            .MaxAsync();
                        break;

                    case IngestionEventType.LicenseLogs:
                        last = await _licenseLogsRepo
                            .GetAll()
                            .Where(e => e.TenantId == lenantId)
                            .Select(e => e.Id)
                            .DefaultIfEmpty(0)
                            .MaxAsync();
                        break;

                    case IngestionEventType.RobotLicenseLogs:
                        last = await _robotLicenseLogsRepo
                            .GetAll()
                            .Where(e => e.TenantId == lenantId)
                            .Select(e => e.Id)
                            .DefaultIfEmpty(0)
                            .MaxAsync();
                        break;
                    default:
                        last = -1;
                        break;
                }

                await uow.CompleteAsync();
            }

            return last;
        }
    }
}
