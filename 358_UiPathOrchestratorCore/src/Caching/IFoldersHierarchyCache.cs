using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.Caching
{
    /// <summary>
    /// The ids of a folder and of every folder under it, by the folder's key; the host registers it
    /// over the folders of the data layer.
    /// </summary>
    public interface IFoldersHierarchyCache
    {
        Task<IList<long>> GetAsync(Guid folderKey);
    }
}
