/*
 * Manages releases, each tying a process key to an environment and a list of package versions.
 * Create and update check the release, write it through the main repository, and queue robot
 * notifications. Delete queues its notification first, then removes the release's current version,
 * its schedules and the release itself. Notifications are queued on the current unit of work's
 * Completed event, so each write path needs an active unit of work. Package checks and
 * latest-version lookups go through ProcessesManager.
 */
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Events.Bus;
using Abp.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using UiPath.Core.Enums;
using UiPath.Core.Interfaces.Repositories;
using UiPath.Core.Model;
using UiPath.Core.Model.Notifications;
using UiPath.Core.Resources;
using System.Runtime.CompilerServices;
using Abp.Collections.Extensions;

namespace UiPath.Core.Services
{
    public class ReleasesManager : EntityManager<UiRelease>
    {
        private readonly ProcessesManager _processesManager;
        private readonly ProcessSchedulesManager _schedulesManager;
        private readonly IReleasesRepository _releasesRepo;
        private readonly IUiPathRepository<UiReleaseVersion> _releaseVersionsRepository;

        public IEventBus EventBus { get; set; }

        public ReleasesManager(
             IReleasesRepository releasesRepo,
             IUiPathRepository<UiReleaseVersion> releaseVersionsRepository,
             ProcessesManager processesManager,
             ProcessSchedulesManager schedulesManager)
            : base(releasesRepo)
        {
            _processesManager = processesManager;
            _schedulesManager = schedulesManager;
            // The default is the null bus, so triggering works before a real bus is assigned
            // through the public setter, but nothing is delivered until one is.
            EventBus = NullEventBus.Instance;
            _releasesRepo = releasesRepo;
            _releaseVersionsRepository = releaseVersionsRepository;
        }

        public override async Task<long> CreateAsync(UiRelease entity)
        {
            // Rejects a name already used by another release, and rejects a release with no
            // versions.
            await ValidateRelease(entity);

            long releaseId = await base.CreateAsync(entity);

            // The release is read back with its versions, environment and robots because the
            // notification needs the current version and the robot list.
            UiRelease release = await mainRepo.GetAsync(
                releaseId,
                new[] { "Versions", "Environment", "Environment.Robots" });

            TriggerReleaseEvent(release, NotificationType.ProcessAdded);

            return releaseId;
        }

        public async Task<UiRelease> UpdateAsync(UiRelease updatedRelease, string newProcessVersion = null)
        {
            // Versions are not checked here because the versions come from the stored release, not
            // from updatedRelease.
            await ValidateRelease(updatedRelease, validateVersions: false);

            // The release is loaded with tracking on, so the version and description changes below
            // are saved by the update call.
            UiRelease currentRelease = await GetInstanceAsync(
                updatedRelease.Id,
                new[] { "Versions", "Environment", "Environment.Robots" },
                noTracking: false);

            // Passing a null newProcessVersion keeps the current version, so no new version is added.
            bool processVersionHasChanged = newProcessVersion != null && currentRelease.CurrentVersion.VersionNumber != newProcessVersion;

            // Example: current version "1.0.2" and newProcessVersion "1.0.3" adds a version, while
            // "1.0.2" adds nothing.
            if (processVersionHasChanged)
            {
                // ToList takes a snapshot of the versions before any flags change, so every
                // existing version is set to not latest before the new one is added.
                currentRelease.Versions.ToList().ForEach(version =>
                {
                    version.IsLatestVersion = false;
                });

                currentRelease.Versions.Add(new UiReleaseVersion
                {
                    IsLatestVersion = true,
                    ReleaseId = updatedRelease.Id,
                    VersionNumber = newProcessVersion,
                    CreationTime = DateTime.UtcNow,
                });
            }

            // Only Description is copied from updatedRelease, so any other field changed by the
            // caller is not saved.
            currentRelease.Description = updatedRelease.Description;

            UiRelease dbModifiedRelease = await mainRepo.UpdateAsync(currentRelease);

            if (processVersionHasChanged)
            {
                // Robots are told only about a package change, not about a description-only edit.
                TriggerReleaseEvent(currentRelease, NotificationType.ProcessPackageUpdated);
            }

            return dbModifiedRelease;
        }

        public override async Task DeleteAsync(long releaseId)
        {
            UiRelease releaseToDelete = await GetInstanceAsync(
                releaseId,
                new[] { "Versions", "Environment", "Environment.Robots" },
                noTracking: false);

            // The event uses the result of FromExisting, not the tracked entity, because robot
            // keys are read only when the unit of work completes, after the entity below has been
            // deleted.
            UiRelease releaseClone = UiRelease.FromExisting(releaseToDelete);
            TriggerReleaseEvent(releaseClone, NotificationType.ProcessDeleted);

            // Only the current version is deleted through the version repository, and the other
            // versions are not touched here.
            UiReleaseVersion version = releaseToDelete.CurrentVersion;
            await _releaseVersionsRepository.DeleteAsync(version);

            // Schedules that point at this release are read into a list and deleted before the
            // release, so none are left pointing at a missing release.
            var schedules = _schedulesManager.FindAll().Where(sch => sch.ReleaseId == releaseId).ToList();
            await _schedulesManager.DeleteAsync(schedules);

            await mainRepo.DeleteAsync(releaseToDelete);
        }

        public async Task<UiRelease> GetAsync(
            long releaseId,
            string[] includedPaths = null,
            bool noTracking = true,
            bool includeProcess = true)
        {
            UiRelease releaseInstance = await GetInstanceAsync(
                releaseId,
                includedPaths,
                noTracking);

            UiRelease release = releaseInstance;
            // Marks the release as having a deleted process when no package exists for its process
            // key and current version.
            release.IsProcessDeleted = !_processesManager.PackageExists(
                new UiFullProcessKey(release.ProcessKey, release.CurrentVersion.VersionNumber));

            if (includeProcess)
            {
                // The append step sets the deleted flag again and also sets IsLatestVersion on
                // every version.
                AppendProcessesToReleases(new[] { release });
            }

            return release;
        }

        /// <summary>
        /// Hides the base FindAll. Versions are always included, and Environment is added only when
        /// the caller passes no includes. Example: null gives Versions and Environment, while
        /// ["Environment.Robots"] gives Environment.Robots and Versions.
        /// </summary>
        public new IQueryable<UiRelease> FindAll(string[] includeItems = null)
        {
            var includes = includeItems == null ? new List<string>() : new List<string>(includeItems);

            if (!includes.Contains("Versions"))
            {
                includes.Add("Versions");
            }

            if (includeItems.IsNullOrEmpty())
            {
                includes.Add("Environment");
            }

            return base.FindAll(includes.ToArray());
        }

        public void AppendProcessesToReleases(IEnumerable<UiRelease> releases)
        {
            // An empty or null input returns before any call to ProcessesManager.
            if (releases == null || !releases.Any())
            {
                return;
            }

            // Each release is keyed by the last entry in its Versions, so every release needs at
            // least one version.
            var queriedProcessData = from p in releases
                                     let version = p.Versions.LastOrDefault()
                                     select new UiFullProcessKey(p.ProcessKey, version.VersionNumber);

            // Keeps one key per process key, the first one found, so ProcessesManager is asked
            // once for each package.
            IEnumerable<UiFullProcessKey> queriedProcessKeys = queriedProcessData.GroupBy(r => r.ProcessKey).Select(g => g.First());

            List<UiFullProcessKey> latestProcessKeys = _processesManager.GetLatestProcessVersion(queriedProcessKeys);

            foreach (var release in releases)
            {
                release.IsProcessDeleted = !_processesManager.PackageExists(
                    new UiFullProcessKey(release.ProcessKey, release.CurrentVersion.VersionNumber));

                // When no latest keys come back, IsLatestVersion stays as it was and only the
                // deleted flag is updated.
                if (latestProcessKeys != null && latestProcessKeys.Any())
                {
                    foreach (var version in release.Versions)
                    {
                        // A version is latest only if the returned keys hold the same process key
                        // and version number, so all other versions of the release get false.
                        version.IsLatestVersion = latestProcessKeys.Any(lpk =>
                            lpk.ProcessKey == release.ProcessKey &&
                            lpk.Version == version.VersionNumber);
                    };
                }
            }
        }

        internal string[] GetUsedPackageVersionsByPackageId(string packageId)
        {
            // Returns the version numbers of all releases with this process key, so a version used
            // by two releases appears twice.
            return mainRepo.GetAll().Where(p => p.ProcessKey == packageId)
                .SelectMany(p => p.Versions.Select(v => v.VersionNumber))
                 .ToArray();
        }

        public async Task DeleteReleaseVersionsByProcessVersion(string processVersionKey)
        {
            // The key has the form "packageId:version". Example: "Invoices:1.0.3" gives "Invoices"
            // and "1.0.3", and a key with no colon throws at the second index.
            var versionKeySplit = processVersionKey.Split(':');
            var packageId = versionKeySplit[0];
            var packageVersion = versionKeySplit[1];

            // Deletion is refused when any release of this package has this version as its newest
            // by CreationTime. Older versions of a release count as inactive.
            if (mainRepo.GetQuery(null, false).Where(r => r.ProcessKey == packageId && r.Versions.OrderByDescending(v => v.CreationTime).Select(v => v.VersionNumber).FirstOrDefault() == packageVersion).Any())
            {
                throw new ApplicationException("Package is referred in active processes and cannot be deleted.");
            }

            await _releasesRepo.RemoveInactiveVersions(packageId, packageVersion);
        }

        public void ValidateReleaseAndProcessExistence(string releaseKey)
        {
            // The Guid constructor throws on a key that is not in Guid format.
            Guid releaseGuid = new Guid(releaseKey);
            UiRelease release = GetInstance(r => r.Key == releaseGuid);

            ValidateReleaseAndProcessExistence(release);
        }

        public void ValidateReleaseAndProcessExistence(long releaseId)
        {
            UiRelease release = GetInstance(r => r.Id == releaseId);

            ValidateReleaseAndProcessExistence(release);
        }

        /// <summary>
        /// Serializes one camel-case message and queues one ReleaseChanged event per robot in the
        /// release's environment. A release with no environment sends nothing.
        /// </summary>
        private void TriggerReleaseEvent(UiRelease release, NotificationType type)
        {
            if (release.Environment != null)
            {
                // The notification reaches robots only through the Completed event of the current
                // unit of work, so nothing is sent unless that unit of work completes.
                var notification = new ProcessChangedNotification(type)
                {
                    ProcessName = release.Name,
                    PackageId = release.ProcessKey,
                    PackageVersion = release.CurrentVersion.VersionNumber,
                    ProcessKey = release.Key
                };

                string serializedMessage = JsonConvert.SerializeObject(notification, new JsonSerializerSettings()
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver()
                });

                // Each handler captures its own robot, so each robot gets the event with its own
                // key and the same message.
                foreach (var robot in release.Environment.Robots)
                {
                    // UnitOfWorkManager.Current must be set here, or this line throws.
                    UnitOfWorkManager.Current.Completed += (sender, args) =>
                    {
                        EventBus.Trigger(new ReleaseChanged
                        {
                            RobotKey = robot.Key,
                            Message = serializedMessage
                        });
                    };
                }
            }
        }

        /// <summary>
        /// When the group changes, robots get a delete for the old release and then an add for the
        /// new one. Otherwise a package change sends a single package-updated event.
        /// </summary>
        private void TriggerReleaseEvent(bool groupChanged, bool packageChanged, UiRelease updatedRelease, UiRelease dbClonedRelease)
        {
            if (groupChanged)
            {
                TriggerReleaseEvent(dbClonedRelease, NotificationType.ProcessDeleted);
                TriggerReleaseEvent(updatedRelease, NotificationType.ProcessAdded);
            }
            else if (packageChanged)
            {
                TriggerReleaseEvent(updatedRelease, NotificationType.ProcessPackageUpdated);
            }
        }

        private async Task ValidateRelease(UiRelease entity, bool validateVersions = true)
        {
            string currentName = entity.Name;
            long currentId = entity.Id;
            // Excluding the release's own Id lets an update keep its name while another release
            // with the same name is still rejected.
            List<UiRelease> releasesWithCurrentNameOrId = await mainRepo
                .GetAllListAsync(e => e.Id != currentId && e.Name == currentName);

            if (releasesWithCurrentNameOrId.Count != 0)
            {
                throw new UserFriendlyException(string.Format(ErrorMessages.NameAlreadyUsed, currentName));
            }

            if (validateVersions)
            {
                // A null or empty version list is rejected only when versions are checked, which
                // Create does and Update does not.
                if (entity.Versions == null || entity.Versions.Count() == 0)
                {
                    throw new UserFriendlyException(string.Format("The process does not have an attached package version."));
                }
            }
        }

        /// <summary>
        /// A missing release and a missing package for its current version both throw a user-facing
        /// error, and nothing is returned on success.
        /// </summary>
        private void ValidateReleaseAndProcessExistence(UiRelease release)
        {
            if (release == null)
            {
                throw new UserFriendlyException("The job's associated process could not be found");
            }

            string packageId = release.ProcessKey;
            string versionNumber = release.CurrentVersion.VersionNumber;

            UiProcess process = _processesManager.GetProcess(new UiFullProcessKey(packageId, versionNumber));

            if (process == null)
            {
                throw new UserFriendlyException(
                    string.Format("The job's package {0}, version {1} could not be found", packageId,
                    versionNumber));
            }
        }
    }
}
