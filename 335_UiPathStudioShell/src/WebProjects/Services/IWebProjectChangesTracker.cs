/*
 * Contract for finding differences in a web project: file hash maps, freshly tracked files and
 * folders, changes measured against an optional remote last-modified date, and bulk update
 * operations built from those differences.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Shell.WebProjects.Models;

namespace UiPath.Studio.Shell.WebProjects.Services;

internal interface IWebProjectChangesTracker
{
    Dictionary<string, string> ComputeWebFilesHash(WebProject webProject);
    Dictionary<string, string> GetProjectFilesHash();
    Task<IReadOnlyCollection<string>> GetFreshTrackedProjectFilesAsync();
    Task<IReadOnlyCollection<string>> GetFreshTrackedProjectFoldersAsync();
    WebProjectChanges GetChanges(WebProject webProject, DateTime? remoteProjectLastModifiedDate);
    Task<List<ProjectBulkUpdateOperationDto>> GetUpdateOperationsFromDifferences(WebProject webProject);
}
