using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Extensions.Queryable;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model;

namespace UiPath.Orchestrator.Core.Services
{
    /// <summary>
    /// The releases: which process versions are deployed, in which folder, and to which robots
    /// (through the release's environment).
    /// </summary>
    public class ReleasesManager : EntityManager<UiRelease>
    {
        public ReleasesManager(IUiPathRepository<UiRelease> repository) : base(repository)
        {
        }

        /// <summary>
        /// True when a release of the process runs on an environment that holds the robot.
        /// </summary>
        public Task<bool> AnyWithProcessAndRobotAsync(string processKey, string robotKey)
        {
            return AsyncQueryableExtensions.AnyAsync(MainRepo.GetQuery(new[] { "Environment.Robots" })
                .Where(r => r.ProcessKey == processKey && r.Environment != null && r.Environment.Robots.Any(robot => robot.LicenseKey == robotKey)));
        }

        /// <summary>
        /// Deletes the releases of the process that are at the version (in the folder, when given).
        /// </summary>
        public async Task DeleteReleaseVersionsByProcessVersion(string processKey, string version, long? folderId)
        {
            var releases = await AsyncQueryableExtensions.ToListAsync(InFolder(processKey, folderId).Where(r => r.ProcessVersion == version));
            foreach (var release in releases)
            {
                await MainRepo.DeleteAsync(release);
            }
        }

        /// <summary>
        /// The versions of the process that releases use (in the folder, when given).
        /// </summary>
        public Task<List<string>> GetActivePackageVersionsByPackageIdAsync(string processKey, long? folderId)
        {
            return AsyncQueryableExtensions.ToListAsync(InFolder(processKey, folderId).Select(r => r.ProcessVersion).Distinct());
        }

        private IQueryable<UiRelease> InFolder(string processKey, long? folderId)
        {
            var releases = MainRepo.GetQuery().Where(r => r.ProcessKey == processKey);
            return folderId == null ? releases : releases.Where(r => r.OrganizationUnitId == folderId);
        }
    }
}
