/*
 * Contract that is set up with one web project and then refreshes access, handles its lock, reads
 * remote data, raises AccessChanged and turns exceptions into error text.
 */
using System;
using System.Threading.Tasks;
using UiPath.Studio.Shell.WebProjects.Models;

namespace UiPath.Studio.Shell.WebProjects.Services;
public interface IWebProjectAccessService
{
    event EventHandler<WebProjectAccessEventArgs> AccessChanged;
    void Setup(WebProject webProject);
    Task RefreshAsync();
    Task<ProjectLockDto> GetProjectLockAsync();
    Task ReleaseProjectLockAsync(string lockKey);
    Task<ProjectDto> GetRemoteProjectAsync();
    string GetWebProjectAccessError(Exception ex);
}
