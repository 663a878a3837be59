using System.Collections.Generic;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.ObjectBrowser.Services.Interfaces
{
    /// <summary>
    /// What the object library knows of the project's packages.
    /// </summary>
    public interface IObjectBrowserInfoService
    {
        /// <summary>Of the given dependencies, those that the project's library objects need.</summary>
        IReadOnlyCollection<IDependency> GetClientDependencies(IReadOnlyCollection<IDependency> dependencies);
    }
}
