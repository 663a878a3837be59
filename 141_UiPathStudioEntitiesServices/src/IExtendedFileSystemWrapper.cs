using System.IO.Abstractions;
using System.Threading.Tasks;

namespace UiPath.Studio.Entities.Services
{
    /// <summary>
    /// The studio's file system for the entities installer and the project migration: plain file
    /// operations, and the request for write access before a file is changed.
    /// </summary>
    public interface IExtendedFileSystemWrapper
    {
        IFileSystem FileSystem { get; }

        /// <summary>
        /// Throws an <see cref="System.IO.IOException"/> when write access is refused.
        /// </summary>
        Task BeginEditAsync(string path);
    }
}
