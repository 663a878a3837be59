using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Project;
using UiPath.Studio.ObjectBrowser.Models;

namespace UiPath.Studio.Plugin.Workflow.Contracts.Publish.Interfaces
{
    /// <summary>
    /// Publishes the applications of the project's object library: which applications and versions
    /// there are, which were chosen, and the files that go into the package.
    /// </summary>
    public interface IObjectPublisher
    {
        Task<IEnumerable<IObjectBase>> GetApplicationsForPublish();

        /// <summary>
        /// Each version of the application as its name and reference.
        /// </summary>
        Task<IEnumerable<(string Name, string Reference)>> GetVersionsToPublish(IObjectBase application);

        string GetLibraryId();

        /// <summary>
        /// Keeps the versions with these references for the package.
        /// </summary>
        void SaveObjects(List<string> references);

        NugetFileGroup GetNugetFiles();
    }
}
