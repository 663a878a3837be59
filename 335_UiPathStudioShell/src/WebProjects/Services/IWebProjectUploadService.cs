/*
 * Contract for full, SAP-specific and partial web project uploads; the full and partial calls
 * return a string result.
 */
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Desktop.WebProject;
using UiPath.Studio.Shell.WebProjects.Models;

namespace UiPath.Studio.Shell.WebProjects.Services;
public interface IWebProjectUploadService
{
    Task<string> UploadAsync(WebProject webProject);
    Task UploadForSapAsync(WebProject webProject, SaveInCloudForSapArgs args);
    Task<string> UploadPartialProject(WebProject webProject);
}
