/*
 * Contract for refreshing a single web project asynchronously.
 */
using System.Threading.Tasks;
using UiPath.Studio.Shell.WebProjects.Models;

namespace UiPath.Studio.Shell.WebProjects.Services;

internal interface IWebProjectRefreshService
{
    Task RefreshAsync(WebProject webProject);
}
