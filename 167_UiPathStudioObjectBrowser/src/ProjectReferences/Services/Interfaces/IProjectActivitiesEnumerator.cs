using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.ObjectBrowser.ProjectReferences.Models;

namespace UiPath.Studio.ObjectBrowser.ProjectReferences.Services.Interfaces
{
    /// <summary>
    /// Lists the project's workflows and the activities in them that refer to objects of the library.
    /// </summary>
    public interface IProjectActivitiesEnumerator
    {
        bool IsAvailable { get; }

        Task<ProjectNodeModel> GetProjectReferences(CancellationToken ct);
    }
}
