using System.IO;
using System.Threading.Tasks;
using UiPath.Studio.SourceControl.Contracts.Models;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    /// <summary>
    /// Exports an item as it was at the given revision to exportPath; the result reports success.
    /// </summary>
    public interface IExportItemService
    {
        /// <summary>
        /// Export an item from the provider in a revision
        /// </summary>
        /// <param name="filePath">Path of the item to export</param>
        /// <param name="exportPath">The place where to export the file</param>
        Task<bool> Export(string filePath, string exportPath, Revision revision);
    }
}
