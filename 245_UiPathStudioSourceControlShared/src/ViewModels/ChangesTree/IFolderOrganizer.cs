using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.ViewModels.ChangesTree
{
    /// <summary>
    /// Organizes the flat changeset enumeration into a group hierarchy
    /// </summary>
    public interface IFolderOrganizer : IChangeGroupService
    {
        /// <summary>
        /// Paths are grouped relative to the root path; an empty list gives no groups.
        /// </summary>
        Task<IReadOnlyCollection<IChangeGroup>> GetGroupsAsync(string rootPath, IReadOnlyCollection<string> pathList);
    }
}
