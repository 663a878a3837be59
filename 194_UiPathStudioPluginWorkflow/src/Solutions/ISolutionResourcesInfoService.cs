/*
 * Declares async access to the current solution: reading it, adding a resource to a folder, and
 * getting resource info for a kind string.
 */
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Desktop.Solutions;
#nullable enable

namespace UiPath.Studio.Plugin.Workflow.Solutions;

public interface ISolutionResourcesInfoService
{
    Task<Solution> GetSolution();
    Task<Newtonsoft.Json.Linq.JObject> AddResourceToSolution(Resource resource, Folder folder);
    Task<SolutionResourceInfo> GetSolutionResourceInfoAsync(string resourceKind);
}
