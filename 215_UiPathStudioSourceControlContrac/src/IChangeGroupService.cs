using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    /// <summary>
    /// Encapsulates the logic of determining change groups.
    /// </summary>
    public interface IChangeGroupService
    {
        /// <summary>
        /// Gets the <see cref="IChangeGroup"/> results for the given list of files.
        /// This method will get called when the checkin or undo dialog are shown in order
        /// to provide the source controls an oportunity to define logical collections and
        /// hierarchies of said groups in a uniform display.
        /// </summary>
        /// <param name="pathList">A list of paths (files and or folders) for which we want to get <see cref="IChangeGroup"/>s</param>
        /// <returns>An awaitable task with the result of the group analysis</returns>
        Task<IReadOnlyCollection<IChangeGroup>> GetGroupsAsync(IReadOnlyCollection<string> pathList);
    }
}
