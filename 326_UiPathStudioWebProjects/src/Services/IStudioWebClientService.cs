using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.WebProjects.Models;

namespace UiPath.Studio.WebProjects.Services
{
    /// <summary>
    /// The web designer's service calls; the shell that hosts the web projects implements it.
    /// </summary>
    public interface IStudioWebClientService
    {
        /// <summary>
        /// Takes or renews the edit lock of the web project under its LockKey; forced takes it
        /// from another holder.
        /// </summary>
        Task<ProjectLockDto> GetProjectLockAsync(WebProject webProject, bool forced);

        Task ReleaseProjectLockAsync(WebProject webProject);

        /// <summary>The solution and those of its projects whose ids are given.</summary>
        Task<WebSolutionDto> GetSolutionAsync(string solutionId, IEnumerable<string> projectIds);
    }
}
