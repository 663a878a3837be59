/*
 * Declares the asynchronous operations for reading a solution and its projects, adding and
 * removing a project, and saving a solution, all keyed by the solution id string.
 */
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Desktop.Solutions;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.Solutions.Models;

namespace UiPath.Studio.Solutions.Services {
    public interface ISolutionServiceClientService {
        Task<Contracts.Desktop.Solutions.Solution> GetSolutionAsync (string solutionId);
        Task<SolutionProject> CreateSolutionProjectAsync (string solutionId, NewProjectRequest newProject);
        Task DeleteSolutionProjectAsync (string solutionId, string projectId);
        Task SaveSolutionAsync (Contracts.Desktop.Solutions.Solution currentSolution);
    }
}
