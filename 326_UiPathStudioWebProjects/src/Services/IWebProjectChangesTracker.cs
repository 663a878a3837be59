/*
 * Contract for comparing a local project with its web copy: hashing files on either side, listing
 * currently tracked files and folders, judging local and remote changes against an optional remote
 * modification date, and building the update operations.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using UiPath.Studio.WebProjects.Models;

namespace UiPath.Studio.WebProjects.Services
{
    public interface IWebProjectChangesTracker
    {
        Dictionary<string, string> ComputeWebFilesHash(WebProject webProject);
        Dictionary<string, string> GetProjectFilesHash(string localProjectPath);
        Task<IReadOnlyCollection<string>> GetFreshTrackedProjectFilesAsync();
        Task<IReadOnlyCollection<string>> GetFreshTrackedProjectFoldersAsync();

        WebProjectChanges GetChanges(WebProject webProject, System.DateTime? remoteProjectLastModifiedDate);
        /// <summary>
        /// The result is a list of ProjectBulkUpdateOperationDto entries, the form
        /// ProjectBulkUpdateOperationFactory produces.
        /// </summary>
        Task<List<ProjectBulkUpdateOperationDto>> GetUpdateOperationsFromDifferences(WebProject webProject);
    }
}
