using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.DataService.Core.Models;

namespace UiPath.Studio.Plugin.Workflow.Shared.DataService
{
    /// <summary>
    /// The project process's side of the data service: told when a project opens, with the
    /// project's entities and the assemblies they are compiled into.
    /// </summary>
    public interface IDataServiceProjectEndpoint
    {
        Task<bool> OnProjectOpened(EntitiesContainer entityDataServiceContainer, IEnumerable<string> assemblyPaths);
    }
}
