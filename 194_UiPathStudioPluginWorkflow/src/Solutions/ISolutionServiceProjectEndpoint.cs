using System.Threading.Tasks;
using UiPath.Studio.Contracts.Desktop.Solutions;

namespace UiPath.Studio.Plugin.Workflow.Solutions;

/// <summary>
/// The solution that the project belongs to, as the designer's widgets read it, and the record of
/// a resource once it was added to that solution.
/// </summary>
public interface ISolutionServiceProjectEndpoint
{
    Task<Solution> GetSolution();

    Task AddSolutionResource(string key, string kind, string name);
}
