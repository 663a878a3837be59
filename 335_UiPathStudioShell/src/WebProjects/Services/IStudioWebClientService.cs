/*
 * HTTP client contract for web projects: resolving base URLs, downloading a project as HTTP
 * content, reading project data, full, SAP-specific and partial uploads, and handling locks.
 * Uploads send the archive as a memory stream, and partial uploads also send bulk update
 * operations.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Desktop.WebProject;
using UiPath.Studio.Shell.WebProjects.Models;

namespace UiPath.Studio.Shell.WebProjects.Services;
public interface IStudioWebClientService
{
    string GetBaseUrl(string downloadProjectUrl);
    Task<string> GetStudioWebUrlAsync();
    Task<HttpContent> DownloadProjectAsync(string requestedBaseUrl, string projectId);
    Task<ProjectDto> GetProjectAsync(WebProject webProject);
    Task<ProjectDto> UploadProjectAsync(WebProject webProject, string entrypointsJson, MemoryStream archiveStream);
    Task<ProjectDto> UploadProjectForSapAsync(WebProject webProject, MemoryStream archiveStream, SaveInCloudForSapArgs args);
    /// <summary>
    /// The archive is optional for partial uploads and defaults to null.
    /// </summary>
    Task<ProjectDto> UploadPartialProjectAsync(WebProject webProject, IEnumerable<ProjectBulkUpdateOperationDto> updateOperations, string entrypointsJson, MemoryStream archiveStream = null);
    Task<ProjectLockDto> GetProjectLockAsync(WebProject webProject);
    Task ReleaseProjectLockAsync(WebProject webProject, string lockKey);
}
